// Stand-in for Unity Analytics, Remote Settings and Data Privacy (services): events are printed,
// remote settings are read from "remote-settings.txt" (key = value lines) in the data folder, and
// the opt-out answered is the one stored in the prefs under "DataPrivacyOptOut" (none by default).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler ();
		public static event UpdatedEventHandler Updated;
		static readonly Dictionary<string, string> values = new Dictionary<string, string> ();

		internal static void Reset () { Updated = null; values.Clear (); }

		/// <summary>Fetches the settings (here, the file) and raises Updated.</summary>
		public static void ForceUpdate ()
		{
			values.Clear ();
			var file = Path.Combine (Application.persistentDataPath, "remote-settings.txt");
			if (File.Exists (file)) {
				foreach (var line in File.ReadAllLines (file).Where (l => l.Contains ("="))) {
					int eq = line.IndexOf ('=');
					values [line.Substring (0, eq).Trim ()] = line.Substring (eq + 1).Trim ();
				}
			}
			Updated?.Invoke ();
		}

		public static int GetCount () => values.Count;
		public static int GetInt (string key, int defaultValue = 0) => values.TryGetValue (key, out var v) && int.TryParse (v, out int i) ? i : defaultValue;
	}
}

namespace UnityEngine.Analytics
{
	public enum ShareType { None, Image, Video, Text }
	public enum SocialNetwork { None, Facebook, Twitter }

	public static class DataPrivacy
	{
		public static void FetchOptOutStatus (Action<bool> optOutAction)
		{
			// The callback runs at once, before FetchOptOutStatus returns; in Unity it runs later,
			// when the service answers.
			optOutAction (PlayerPrefs.GetInt ("DataPrivacyOptOut", 0) > 0);
		}
	}

	public static class AnalyticsEvent
	{
		static void Send (string name, params object[] values)
		{
			Console.WriteLine ("[Analytics] " + name + " " + string.Join (", ", values.Select (v => v is IDictionary<string, object> d ? string.Join (";", d.Select (kv => kv.Key + "=" + kv.Value)) : v)));
		}

		public static void GameStart (IDictionary<string, object> eventData) { Send ("game_start", eventData); }
		public static void GameOver (string name) { Send ("game_over", name); }
		public static void AchievementUnlocked (string achievementId) { Send ("achievement_unlocked", achievementId); }
		public static void ScreenVisit (string screenName) { Send ("screen_visit", screenName); }
		public static void AdOffer (bool rewarded, string network, string placementId) { Send ("ad_offer", rewarded, network, placementId); }
		public static void AdStart (bool rewarded, string network, string placementId) { Send ("ad_start", rewarded, network, placementId); }
		public static void AdComplete (bool rewarded, string network, string placementId) { Send ("ad_complete", rewarded, network, placementId); }
		public static void AdSkip (bool rewarded, string network, string placementId) { Send ("ad_skip", rewarded, network, placementId); }
		/// <summary>
		/// Only the share type, network and sender appear in the printed event; the recipient and
		/// eventData are dropped.
		/// </summary>
		public static void SocialShare (ShareType shareType, SocialNetwork socialNetwork, string senderId, string recipientId, IDictionary<string, object> eventData) { Send ("social_share", shareType, socialNetwork, senderId); }
	}
}
