// Stand-in for Master Audio (DarkTonic.MasterAudio), the audio plug-in: it plays nothing, keeps the
// state the game reads (playlist, volumes, mute, paused buses) and prints each sound and change.
using System;
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupVariation
	{
		readonly string name;
		internal SoundGroupVariation (string name) { this.name = name; }
		public void Stop () { Console.WriteLine ("[MasterAudio] stop " + name); }
	}

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation { get; internal set; }
	}

	public class Playlist
	{
		public string playlistName;
	}

	public class PlaylistController
	{
		public enum PlaylistStates { NotInScene, Stopped, Playing, Paused }
		public Playlist CurrentPlaylist { get; internal set; }
		public PlaylistStates PlaylistState { get; internal set; } = PlaylistStates.Stopped;
		public string CurrentClip { get; internal set; }
		public float PlaylistVolume { get; set; } = 1f;

		/// <summary>Sets the volume at once (a real fade takes the given time).</summary>
		public void FadeToVolume (float targetVolume, float fadeTime)
		{
			PlaylistVolume = targetVolume;
			Console.WriteLine ("[MasterAudio] playlist volume " + targetVolume);
		}
	}

	public static class MasterAudio
	{
		public static PlaylistController OnlyPlaylistController { get; private set; } = new PlaylistController ();
		public static float PlaylistMasterVolume { get; set; } = 1f;
		public static bool Muted { get; private set; }
		public static readonly HashSet<string> PausedBuses = new HashSet<string> ();
		public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float> ();

		internal static void Reset ()
		{
			OnlyPlaylistController = new PlaylistController ();
			PlaylistMasterVolume = 1f;
			Muted = false;
			PausedBuses.Clear ();
			BusVolumes.Clear ();
		}

		static void Print (string what) { Console.WriteLine ("[MasterAudio] " + what); }

		/// <summary>
		/// The volume, pitch and delay are ignored and the result is always true; in Master Audio
		/// the result tells whether a sound was actually played.
		/// </summary>
		public static bool PlaySoundAndForget (string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Print ("sound " + sType + (Muted ? " (muted)" : ""));
			return true;
		}

		public static PlaySoundResult PlaySound (string sType)
		{
			PlaySoundAndForget (sType);
			return new PlaySoundResult { ActingVariation = new SoundGroupVariation (sType) };
		}

		public static void StopBus (string busName) { Print ("stop bus " + busName); }
		public static void PauseBus (string busName) { PausedBuses.Add (busName); Print ("pause bus " + busName); }
		public static void UnpauseBus (string busName) { PausedBuses.Remove (busName); Print ("unpause bus " + busName); }
		/// <summary>
		/// The bus volume is set at once and not printed; in Master Audio the bus fades to the new
		/// volume over fadeTime.
		/// </summary>
		public static void FadeBusToVolume (string busName, float newVolume, float fadeTime) { BusVolumes [busName] = newVolume; }
		public static void MuteEverything () { Muted = true; Print ("mute"); }
		public static void UnmuteEverything () { Muted = false; }

		public static void StartPlaylist (string playlistName)
		{
			OnlyPlaylistController.CurrentPlaylist = new Playlist { playlistName = playlistName };
			OnlyPlaylistController.PlaylistState = PlaylistController.PlaylistStates.Playing;
			Print ("playlist " + playlistName);
		}

		public static void ChangePlaylistByName (string playlistName) { StartPlaylist (playlistName); }

		public static void RestartPlaylist ()
		{
			OnlyPlaylistController.PlaylistState = PlaylistController.PlaylistStates.Playing;
			Print ("playlist restarted");
		}

		public static void TriggerPlaylistClip (string clipName)
		{
			OnlyPlaylistController.CurrentClip = clipName;
			Print ("playlist clip " + clipName);
		}
	}
}
