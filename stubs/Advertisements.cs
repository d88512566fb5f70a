// Stand-in for the mobile ads plug-in (UnityEngine.Advertisements.Advertisements), an ad service:
// nothing is shown or paid for. Videos are available once initialised; a rewarded video completes
// unless the host has set SkipVideos; removing ads stops interstitials only.
using System;
using UnityEngine.Events;

namespace UnityEngine.Advertisements
{
	public class Advertisements
	{
		const string advertiser = "stand-in";
		static Advertisements instance;
		/// <summary>Set by the host: the player closes each rewarded video before its end.</summary>
		public static bool SkipVideos;
		bool initialized, adsRemoved;

		public static Advertisements Instance => instance ?? (instance = new Advertisements ());

		internal static void Reset () { instance = null; }

		public void Initialize () { initialized = true; Console.WriteLine ("[Ads] initialized"); }
		public void SetUserConsent (bool accept) { Console.WriteLine ("[Ads] consent " + accept); }
		public void RemoveAds (bool remove) { adsRemoved = remove; Console.WriteLine ("[Ads] ads removed " + remove); }
		public bool IsRewardVideoAvailable () => initialized;
		public bool IsInterstitialAvailable () => initialized && !adsRemoved;

		public void ShowRewardedVideo (UnityAction<bool, string> completeMethod)
		{
			Console.WriteLine ("[Ads] rewarded video" + (SkipVideos ? " skipped" : " watched"));
			completeMethod (!SkipVideos, advertiser);
		}

		public void ShowInterstitial (UnityAction<string> interstitialClosed)
		{
			Console.WriteLine ("[Ads] interstitial");
			interstitialClosed (advertiser);
		}
	}
}
