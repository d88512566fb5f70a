// Stand-in for CloudOnce, the cloud save, achievements and leaderboards service: a plain local
// version that keeps every value, unlock and best score in PlayerPrefs and signs in to nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace CloudOnce
{
	public enum PersistenceType { Latest, Highest, Lowest }

	public static class Cloud
	{
		public static event Action OnInitializeComplete;

		internal static void Reset () { OnInitializeComplete = null; CloudPrefs.registered.Clear (); }

		/// <summary>Nothing to sign in to: raises OnInitializeComplete at once.</summary>
		public static void Initialize (bool cloudSaveEnabled = true, bool autoSignIn = true, bool autoCloudLoad = true)
		{
			// The three arguments are ignored and OnInitializeComplete is raised before Initialize
			// returns, whereas CloudOnce uses them to set up cloud saving and sign-in and raises
			// the event once that setup has finished.
			Console.WriteLine ("[CloudOnce] initialized");
			OnInitializeComplete?.Invoke ();
		}

		public static class Storage
		{
			/// <summary>Stores the values that still stand at their defaults, so they stay as they are.</summary>
			public static void Save ()
			{
				foreach (var pref in CloudPrefs.registered.Values)
					if (!PlayerPrefs.HasKey (pref.Key)) pref.Store (pref.Read ());
				Console.WriteLine ("[CloudOnce] saved");
			}
		}
	}

	/// <summary>A value stored under its key; a set under Highest or Lowest keeps the higher or lower of
	/// the stored and the new value.</summary>
	public static class CloudPrefs
	{
		internal static readonly Dictionary<string, CloudPref> registered = new Dictionary<string, CloudPref> ();

		public abstract class CloudPref
		{
			internal readonly string Key;
			readonly PersistenceType persistence;
			readonly IComparable defaultValue;

			protected CloudPref (string key, PersistenceType persistence, IComparable defaultValue)
			{
				Key = key;
				this.persistence = persistence;
				this.defaultValue = defaultValue;
				registered [key] = this;
			}

			protected abstract IComparable Parse (string text);
			protected abstract string Format (IComparable value);

			internal IComparable Read () => PlayerPrefs.HasKey (Key) ? Parse (PlayerPrefs.GetString (Key)) : defaultValue;
			internal void Store (IComparable value) { PlayerPrefs.SetString (Key, Format (value)); }

			protected void Write (IComparable value)
			{
				var old = Read ();
				if (persistence == PersistenceType.Highest && value.CompareTo (old) < 0) value = old;
				if (persistence == PersistenceType.Lowest && value.CompareTo (old) > 0) value = old;
				Store (value);
			}
		}

		public class CloudInt : CloudPref
		{
			public CloudInt (string key, PersistenceType persistence, int defaultValue = 0) : base (key, persistence, defaultValue) { }
			public int Value { get { return (int)Read (); } set { Write (value); } }
			protected override IComparable Parse (string text) => int.Parse (text);
			protected override string Format (IComparable value) => value.ToString ();
		}

		public class CloudBool : CloudPref
		{
			public CloudBool (string key, PersistenceType persistence, bool defaultValue = false) : base (key, persistence, defaultValue) { }
			public bool Value { get { return (bool)Read (); } set { Write (value); } }
			protected override IComparable Parse (string text) => bool.Parse (text);
			protected override string Format (IComparable value) => value.ToString ();
		}

		public class CloudDateTime : CloudPref
		{
			public CloudDateTime (string key, PersistenceType persistence, DateTime defaultValue) : base (key, persistence, defaultValue) { }
			public DateTime Value { get { return (DateTime)Read (); } set { Write (value); } }
			protected override IComparable Parse (string text) => new DateTime (long.Parse (text));
			protected override string Format (IComparable value) => ((DateTime)value).Ticks.ToString (CultureInfo.InvariantCulture);
		}
	}

	public class UnifiedAchievement
	{
		readonly string id;
		public UnifiedAchievement (string id) { this.id = id; }
		public bool IsUnlocked => PlayerPrefs.GetInt ("achievement." + id) > 0;

		public void Unlock ()
		{
			PlayerPrefs.SetInt ("achievement." + id, 1);
			Console.WriteLine ("[CloudOnce] achievement " + id + " unlocked");
		}
	}

	public class UnifiedLeaderboard
	{
		readonly string id;
		public UnifiedLeaderboard (string id) { this.id = id; }
		public long BestScore => long.Parse (PlayerPrefs.GetString ("leaderboard." + id, "0"));

		/// <summary>Keeps the best score submitted.</summary>
		public void SubmitScore (long score)
		{
			if (score > BestScore) PlayerPrefs.SetString ("leaderboard." + id, score.ToString ());
			Console.WriteLine ("[CloudOnce] leaderboard " + id + " score " + score);
		}
	}
}
