/*
 * Checks the home screen: booting, level selection with its wrap-around and lock rules, loading a
 * level and going back, and switching language. Tests read the loaded scene through the scene
 * manager, objects by name, and sounds, stingers and other events from the printed output.
 */
using System.Linq;
using CloudOnce;
using DarkTonic.MasterAudio;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : Fresh
{
	[Fact]
	public void BootLoadsHomeAndSavesTheFirstRunDateOnce ()
	{
		PlayerPrefs.SetInt ("Blood", 0);
		var output = Boot ();
		// The second loaded scene has build index 1, the home scene. A loaded level shows up as
		// index 2.
		Assert.Equal (1, SceneManager.GetSceneAt (1).buildIndex);
		Assert.False (Find<Image> ("FadeMask").enabled);
		Assert.Equal (1f, Find<CanvasGroup> ("MainUI").alpha);
		Assert.Contains ("sound Hordes_Menu_Cymbal", output);
		Assert.Equal ("MainMenu", MasterAudio.OnlyPlaylistController.CurrentPlaylist.playlistName);
		Assert.Contains ("Cloud.Initialize", output);
		Assert.False (Find<Toggle> ("Blood").isOn);
		var first = PlayerPrefs.GetString ("firstRun");
		Assert.NotEqual ("", first);
		// A second boot keeps the stored first-run value.
		Boot ();
		Assert.Equal (first, PlayerPrefs.GetString ("firstRun"));
	}

	[Fact]
	public void SceneSelectWrapsAtBothEndsWithTitleScoreAndStinger ()
	{
		Boot ();
		var output = Run ("call SceneLoader SceneSelect true", "call SceneLoader SceneSelect true", "call SceneLoader SceneSelect true");
		// Each stinger is taken from the last word of its output line. Three forward steps wrap
		// round to Samurai Village.
		Assert.Equal (new[] { "Stinger_Zombie", "Stinger_Hero", "Stinger_Samurai" }, output.Split ('\n').Where (l => l.Contains ("Stinger_")).Select (l => l.Split (' ').Last ().Trim ()));
		Assert.Equal ("Samurai Village", Find<Text> ("Title").text);
		Run ("call SceneLoader SceneSelect false");
		Assert.Equal ("Hero City", Find<Text> ("Title").text);
		Assert.Equal ("Total score 0 - High score 0", Find<Text> ("ScoreText").text);
	}

	[Fact]
	public void LockedLevelsShowTheirUnlockButtonUntilUnlockedOrScored ()
	{
		Boot ();
		Run ("call SceneLoader SceneSelect true");
		Assert.Equal ((1f, 0f, 1f), (Find<CanvasGroup> ("UnlockInfo").alpha, Find<CanvasGroup> ("Play").alpha, Find<CanvasGroup> ("UnlockZombie").alpha));
		Assert.Equal ("Reach a total score of 500 to unlock this level", Find<Text> ("UnlockInfoText").text);
		// Pressing play on a locked level leaves the home scene loaded.
		Run ("call SceneLoader PlayScene", "wait 1");
		Assert.Equal (1, SceneManager.GetSceneAt (1).buildIndex);

		Run ("call SceneLoader unlockScene 1");
		Assert.Equal ((0f, 1f, 0f), (Find<CanvasGroup> ("UnlockInfo").alpha, Find<CanvasGroup> ("Play").alpha, Find<CanvasGroup> ("UnlockZombie").alpha));
		// A total of 1000 reaches both default unlock scores, so after a reboot Zombie Town and
		// the next level are both playable.
		CloudVariables.totalScore = 1000;
		Boot ();
		Assert.Equal ("Zombie Town", Find<Text> ("Title").text);
		Assert.Equal (1f, Find<CanvasGroup> ("Play").alpha);
		Run ("call SceneLoader SceneSelect true");
		Assert.Equal (1f, Find<CanvasGroup> ("Play").alpha);
	}

	[Fact]
	public void SceneSetLoadsTheLevelAndEndSceneGoesHome ()
	{
		Boot ();
		var output = Run ("call SceneLoader SceneSet 0", "wait 2");
		Assert.Equal (2, SceneManager.GetSceneAt (1).buildIndex);
		Assert.Contains ("initScene", output);
		Assert.Equal (1f, Find<CanvasGroup> ("StartInfo").alpha);
		// endScene followed by two seconds brings back the home scene with its main menu shown.
		Run ("call GameManager endScene", "wait 2");
		Assert.Equal (1, SceneManager.GetSceneAt (1).buildIndex);
		Assert.Equal (1f, Find<CanvasGroup> ("MainUI").alpha);
	}

	[Fact]
	public void LanguageChangeRefreshesTextsAndAMissingKeyLeavesThem ()
	{
		Boot ();
		Run ("call SceneLoader SceneSelect true", "call LeanLocalization CurrentLanguage Russian");
		Assert.Equal ("Наберите общий счёт 500, чтобы открыть этот уровень", Find<Text> ("UnlockInfoText").text);
		Assert.Equal ("Общий счёт 0 - Рекорд 0", Find<Text> ("ScoreText").text);
		// An unknown language leaves the current texts unchanged, and level selection and tips
		// still work afterwards.
		LeanLocalization.CurrentLanguage = "Klingon";
		Assert.Equal ("Общий счёт 0 - Рекорд 0", Find<Text> ("ScoreText").text);
		Run ("call SceneLoader SceneSelect true", "call AdManager AcceptTIP");
		Assert.Equal ((1f, 4), (Find<CanvasGroup> ("UnlockHero").alpha, PlayerController.MaxSAC));
	}
}
