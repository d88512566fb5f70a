/*
 * Drives the example game through its ad and consent flows and checks the UI texts, statics, cloud
 * variables and printed log lines that result. Each test sets only the statics or preferences it
 * needs, then issues commands and finds objects by name. Time windows are tested without waiting:
 * Backdate moves one of the ad manager's private DateTime stamps into the past, so the next status
 * or reset call sees that many minutes gone. GameOver ends a round and returns everything printed
 * while the end of the round plays out.
 */
using System;
using System.IO;
using System.Reflection;
using CloudOnce;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class AdTests : Fresh
{
	static AdManager Ads => AdManager.Instance;

	/// <summary>
	/// Reflection finds the private instance field by its exact name, and a wrong name makes the
	/// next line throw. The field must hold a DateTime, which is read, moved back by the given
	/// minutes and written back to the singleton.
	/// </summary>
	static void Backdate (string field, double minutes)
	{
		var f = typeof (AdManager).GetField (field, BindingFlags.Instance | BindingFlags.NonPublic);
		f.SetValue (Ads, ((DateTime)f.GetValue (Ads)).AddMinutes (-minutes));
	}

	static string GameOver (int score)
	{
		GameManager.score = score;
		// The score is set before the lethal hit. The two captured outputs are joined with the hit
		// first, then 2.1 seconds of engine time, so delayed end-of-round messages are included.
		return Capture (() => PlayerHealth.Instance.TakeDamage (PlayerHealth.MaxHP)) + Capture (() => Engine.Run (2.1f));
	}

	[Fact]
	public void SpeedUpIsOfferedAfterASpecialAttackAndLastsItsMinutes ()
	{
		Level (0);
		Assert.Equal (0f, Find<CanvasGroup> ("SpeedUpMenu").alpha);
		CloudVariables.SAEverUsed = true;
		// Going home and reloading the level makes the offer be decided again, now that a special
		// attack counts as used.
		Run ("call GameManager endScene", "wait 2", "call SceneLoader SceneSet 0", "wait 2");
		Assert.Equal (1f, Find<CanvasGroup> ("SpeedUpMenu").alpha);
		Assert.Equal ("Watch a video and your special attack recharges twice as fast for 15 minutes", Find<Text> ("SpeedUpText").text);
		Assert.False (Find<CanvasGroup> ("StartInfo").interactable);
		Run ("click SpeedUpAccept", "click StartButton", "wait 0.5");
		Assert.True (GameManager.speedUpEnabled && GameManager.inGame);
		Assert.Equal (new Color (1f, 0.8f, 0.1f), Find<Image> ("Clock").color);
		Run ("call GameManager Restart", "wait 0.2");
		Assert.True (GameManager.inGame);
		Ads.SpeedUpStatus ();
		Assert.True (GameManager.speedUpEnabled);
		// Moving the grant back 15.1 minutes passes the 15 minutes promised in the offer text, so
		// the next status check turns the speed-up off.
		Backdate ("speedUpLastGranted", 15.1);
		Ads.SpeedUpStatus ();
		Assert.False (GameManager.speedUpEnabled);
	}

	[Fact]
	public void SpeedUpDeclinedOrSkippedReturnsOnlyAfterItsWait ()
	{
		Level (0);
		Assert.False (Ads.CallSpeedUp ());
		CloudVariables.SAEverUsed = true;
		AndroidTvChecker.isTv = true;
		// No offer is made on a TV or before any special attack was used.
		Assert.False (Ads.CallSpeedUp ());
		AndroidTvChecker.isTv = false;
		Assert.True (Ads.CallSpeedUp ());
		Run ("call AdManager NoSpeedUp");
		Assert.False (GameManager.speedUpEnabled);
		Assert.False (Ads.CallSpeedUp ());
		// After a refusal the offer stays away until the last ask is backdated by 5.1 minutes.
		Backdate ("speedUpLastAsked", 5.1);
		Assert.True (Ads.CallSpeedUp ());
		Advertisements.SkipVideos = true;
		Run ("call AdManager AcceptSpeedUp");
		Assert.False (GameManager.speedUpEnabled);
		GameManager.speedUpEnabled = true;
		Assert.False (Ads.CallSpeedUp ());
	}

	[Fact]
	public void TipsGiveAnExtraSpecialThenAnExtraLifeUntilTheyExpire ()
	{
		Boot ();
		Advertisements.SkipVideos = true;
		Run ("call AdManager AcceptTIP");
		Assert.Equal ((3, 3), (PlayerController.MaxSAC, PlayerHealth.MaxHP));
		Advertisements.SkipVideos = false;
		Run ("call AdManager AcceptTIP");
		Assert.Equal ((4, "Extra special attack for 10 minutes"), (PlayerController.MaxSAC, Find<Text> ("ExtraInfo").text));
		Run ("call AdManager AcceptTIP");
		Assert.Equal ("Extra special attack for 20 minutes", Find<Text> ("ExtraInfo").text);
		Run ("call AdManager AcceptTIP");
		Assert.Equal ((4, "Extra life for 20 minutes"), (PlayerHealth.MaxHP, Find<Text> ("ExtraInfo").text));
		Assert.True (Achievements.devtip.IsUnlocked);
		Ads.TipReset ();
		Assert.Equal ((4, 4), (PlayerController.MaxSAC, PlayerHealth.MaxHP));
		// A life granted 20.1 minutes ago has expired, while a special attack granted 19 minutes
		// ago is kept. Moving it back 1.1 more, to 20.1 minutes, expires it too.
		Backdate ("tipLifeGranted", 20.1);
		Backdate ("tipSAGranted", 19);
		Ads.TipReset ();
		Assert.Equal ((4, 3), (PlayerController.MaxSAC, PlayerHealth.MaxHP));
		Backdate ("tipSAGranted", 1.1);
		Ads.TipReset ();
		Assert.Equal (3, PlayerController.MaxSAC);
	}

	[Fact]
	public void InterstitialComesAfterItsPlaysAndMinutesElseAReview ()
	{
		PlayerPrefs.SetString ("firstRun", DateTime.Now.AddMinutes (-61).Ticks.ToString ());
		CloudVariables.gamesPlayed = 3;
		Play (0);
		Assert.DoesNotContain ("[Ads] interstitial", GameOver (0));
		Run ("call GameManager Restart", "wait 0.5");
		var output = GameOver (0);
		// Removing carriage returns lets this two-line match work with either line ending. The
		// interstitial line must follow the mute line.
		Assert.Contains ("[MasterAudio] mute\n[Ads] interstitial", output.Replace ("\r", ""));
		Assert.True ((DateTime.Now - CloudVariables.interstitialShown).TotalSeconds < 5);
		// With these totals the next game over asks for a review instead of showing an
		// interstitial.
		CloudVariables.totalScore = 300;
		CloudVariables.gamesPlayed = 15;
		Run ("call GameManager Restart", "wait 0.5");
		output = GameOver (0);
		Assert.DoesNotContain ("[Ads] interstitial", output);
		Assert.Contains ("[Review] review requested", output);
	}

	[Fact]
	public void NoAdsHidesTheButtonAndStopsInterstitialsForGood ()
	{
		PlayerPrefs.SetString ("firstRun", DateTime.Now.AddMinutes (-61).Ticks.ToString ());
		CloudVariables.gamesPlayed = 9;
		Boot ();
		Run ("call AdManager noAds");
		Assert.Equal ((0f, false), (Find<CanvasGroup> ("NoAds").alpha, Advertisements.Instance.IsInterstitialAvailable ()));
		Boot ();
		Assert.Equal (0f, Find<CanvasGroup> ("NoAds").alpha);
		Assert.True (Advertisements.Instance.IsRewardVideoAvailable ());
		Run ("call SceneLoader SceneSet 0", "wait 2", "click StartButton", "wait 0.5");
		Assert.DoesNotContain ("[Ads] interstitial", GameOver (0));
	}

	[Fact]
	public void ConsentStatusShowsTheOptOutAndTheDeviceLimit ()
	{
		Boot ();
		Assert.Equal ("Current status: <color=#6FCB39FF>Personalized ads</color>", Find<Text> ("OptStatus").text);
		Assert.Equal (Engine.AdvertisingId, Find<Text> ("AdID").text);
		Engine.TrackingEnabled = false;
		// Going to the background and back makes the page read the tracking setting again.
		Run ("background", "foreground");
		Assert.Equal ("Current status: <color=#EC1010FF>Non-personalized ads</color>", Find<Text> ("OptStatus").text);
		Assert.Equal ("Ad tracking is limited on this device", Find<Text> ("AdID").text);
		Run ("call LeanLocalization CurrentLanguage Russian");
		Assert.Equal ("Текущий статус: <color=#EC1010FF>Неперсонализированная реклама</color>", Find<Text> ("OptStatus").text);
		// With the stored opt-out and tracking allowed, the status stays non-personalized, but the
		// advertising id is shown again.
		PlayerPrefs.SetInt ("DataPrivacyOptOut", 1);
		Engine.TrackingEnabled = true;
		Boot ();
		Assert.Equal ((true, Engine.AdvertisingId), (Find<Text> ("OptStatus").text.Contains ("#EC1010FF"), Find<Text> ("AdID").text));
	}

	[Fact]
	public void RemoteSettingsOverridePositiveValuesOnly ()
	{
		Directory.CreateDirectory (Data);
		// Only positive values override. speedUpMinutes 0 leaves the default of 15, xxZUS 50
		// replaces the second unlock score, and the third unlock score keeps 1000.
		File.WriteAllLines (Path.Combine (Data, "remote-settings.txt"), new[] { "adFrequencyPlays = 2", "xxZUS = 50", "speedUpMinutes = 0" });
		Boot ();
		Assert.Equal ((2, 15, 50, 1000), (Ads.adFrequencyPlays, Ads.speedUpMinutes, Find<SceneLoader> ("SceneLoader").UnlockScore [1], Find<SceneLoader> ("SceneLoader").UnlockScore [2]));
		Run ("call SceneLoader SceneSelect true");
		Assert.Equal ("Reach a total score of 50 to unlock this level", Find<Text> ("UnlockInfoText").text);
	}
}
