// Stand-in for Easy Mobile's native sharing (an OS share sheet): prints what it would share.
using System;

namespace EasyMobile
{
	public static class Sharing
	{
		public static void ShareImage (string imagePath, string message, string subject = "")
		{
			Console.WriteLine ("[Sharing] " + imagePath + " | " + message + " | " + subject);
		}
	}
}
