/*
 * Reads the current time from the Date header of an HTTP response from server, parsed as UTC; only
 * a WebException falls back to the local clock.
 */
using System;
using System.Globalization;
using System.Net;

public class DateTimeNist {
	public static string server = "https://www.apple.com";
	public static DateTime Now
	{
		get 
		{
			try {
				using (WebResponse response = WebRequest.Create(server).GetResponse ())
					return (DateTime.ParseExact (response.Headers["date"], "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal));
			}
			catch (WebException) {
				return (DateTime.Now);
			}
		}	
	}
}
