/*
 * Exposes a fixed set of saved game values as static properties. Each property is backed by a
 * private static CloudPrefs wrapper built with a string key, PersistenceType.Highest and a default
 * value. Every getter and setter only forwards to that wrapper's Value, so any storing or merging
 * behaviour lives in the wrapper types. C# creates all the wrappers together the first time any
 * member of the class is used.
 */
using System;

namespace CloudOnce
{
	public static class CloudVariables
	{
		/// <summary>
		/// Reads as 0 until a stored value replaces it. The other int fields follow the same
		/// pattern.
		/// </summary>
		private static readonly CloudPrefs.CloudInt s_gamesPlayed = new CloudPrefs.CloudInt("gamesPlayed", PersistenceType.Highest, 0);
		public static int gamesPlayed { get { return s_gamesPlayed.Value; } set { s_gamesPlayed.Value = value; } }

		private static readonly CloudPrefs.CloudInt s_totalScore = new CloudPrefs.CloudInt("totalScore", PersistenceType.Highest, 0);
		public static int totalScore { get { return s_totalScore.Value; } set { s_totalScore.Value = value; } }

		private static readonly CloudPrefs.CloudInt s_highScore0 = new CloudPrefs.CloudInt("highScore0", PersistenceType.Highest, 0);
		public static int highScore0 { get { return s_highScore0.Value; } set { s_highScore0.Value = value; } }

		private static readonly CloudPrefs.CloudInt s_highScore1 = new CloudPrefs.CloudInt("highScore1", PersistenceType.Highest, 0);
		public static int highScore1 { get { return s_highScore1.Value; } set { s_highScore1.Value = value; } }

		private static readonly CloudPrefs.CloudInt s_highScore2 = new CloudPrefs.CloudInt("highScore2", PersistenceType.Highest, 0);
		public static int highScore2 { get { return s_highScore2.Value; } set { s_highScore2.Value = value; } }

		/// <summary>
		/// The default is DateTime.MinValue, the earliest possible DateTime, which sorts before any
		/// real timestamp.
		/// </summary>
		private static readonly CloudPrefs.CloudDateTime s_interstitialShown = new CloudPrefs.CloudDateTime("interstitialShown", PersistenceType.Highest, DateTime.MinValue);
		public static DateTime interstitialShown { get { return s_interstitialShown.Value; } set { s_interstitialShown.Value = value; } }

		private static readonly CloudPrefs.CloudBool s_sAEverUsed = new CloudPrefs.CloudBool("SAEverUsed", PersistenceType.Highest, false);
		public static bool SAEverUsed { get { return s_sAEverUsed.Value; } set { s_sAEverUsed.Value = value; } }
	}
}
