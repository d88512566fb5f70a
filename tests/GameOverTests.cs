/*
 * Checks what happens when a round ends: rank and score bookkeeping, milestone achievements and
 * leaderboards, the continue-by-video offer and the screenshot share. Die sets the score and deals
 * the player's full health as damage, returning only what that call printed. No engine time
 * passes, so tests add waits to let delayed steps run. GM looks up the game manager in the scene
 * on every use.
 */
using System.IO;
using System.Reflection;
using CloudOnce;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverTests : Fresh
{
	static GameManager GM => Object.FindObjectOfType<GameManager> ();

	static string Die (int score)
	{
		GameManager.score = score;
		return Capture (() => PlayerHealth.Instance.TakeDamage (PlayerHealth.MaxHP));
	}

	[Fact]
	public void GameOverStampsTheRankAndKeepsTheScores ()
	{
		var output = Play (0);
		// Waits up to 30 seconds, one at a time, for the round to end on its own, then two more
		// for the results screen.
		for (int i = 0; i < 30 && GameManager.inGame; i++) output += Run ("wait 1");
		Run ("wait 2");
		Assert.Equal ("16 Rookie", Find<Text> ("Rank").text);
		Assert.Equal ((1, 0), (CloudVariables.gamesPlayed, CloudVariables.totalScore));
		Assert.True (Achievements.first.IsUnlocked);
		Assert.DoesNotContain ("leaderboard", output);

		Run ("call GameManager Restart", "wait 0.5");
		Die (120);
		// A score of 120 gets a continue offer, so declining it is what finishes the game.
		Run ("call GameManager NoContinue", "wait 2");
		Assert.Equal ((2, 120, 120), (CloudVariables.gamesPlayed, CloudVariables.totalScore, CloudVariables.highScore0));
		Assert.Equal (120, Leaderboards.samurai.BestScore);
		Assert.Equal ((true, false), (Achievements.getin.IsUnlocked, Achievements.zombie.IsUnlocked));
		Assert.Equal ("NEW TOP", Find<Text> ("HighScore").text);
		Assert.NotEqual (Vector2.zero, ((RectTransform)Find<Transform> ("GameUI")).anchoredPosition);

		Run ("call GameManager Restart", "wait 0.5");
		Die (50);
		Run ("call GameManager NoContinue", "wait 2");
		// Totals add up (120 + 50 = 170), while the high score stays 120.
		Assert.Equal ((170, 120), (CloudVariables.totalScore, CloudVariables.highScore0));
		Assert.Equal ("TOP 120", Find<Text> ("HighScore").text);
		Boot ();
		Assert.Equal ("Total score 170 - High score 120", Find<Text> ("ScoreText").text);
	}

	[Fact]
	public void MilestonesUnlockOnlyAtTheirExactGameCount ()
	{
		Play (1);
		// Setting this private property runs the end-of-game record keeping, and each set counts
		// as one game. From 48, the first set leaves relentless locked and the second unlocks it.
		// The loop starts each later milestone one game short.
		var record = typeof (GameManager).GetProperty ("cloudHighScore", BindingFlags.Instance | BindingFlags.NonPublic);
		CloudVariables.gamesPlayed = 48;
		record.SetValue (GM, 0);
		Assert.False (Achievements.relentless.IsUnlocked);
		record.SetValue (GM, 0);
		Assert.True (Achievements.relentless.IsUnlocked);
		foreach (var (count, achievement) in new[] { (99, Achievements.diehard), (249, Achievements.vengeance), (499, Achievements.unstoppable) }) {
			CloudVariables.gamesPlayed = count;
			record.SetValue (GM, 0);
			Assert.True (achievement.IsUnlocked);
		}
		Assert.Equal ((0, 0), (CloudVariables.totalScore, CloudVariables.highScore1));
		CloudVariables.totalScore = 900;
		// Level 1 records go to the zombie leaderboard, and the total leaderboard receives 900 +
		// 100 = 1000.
		record.SetValue (GM, 100);
		Assert.Equal ((true, true, 100L), (Achievements.zombie.IsUnlocked, Achievements.theone.IsUnlocked, Leaderboards.zombie.BestScore));
		Assert.Equal (1000L, Leaderboards.totalScore.BestScore);
	}

	[Fact]
	public void ContinueWithAVideoResumesWithFullHealthOnce ()
	{
		Play (0);
		Die (20);
		Assert.Equal (10f, Find<Slider> ("ContinueIndicator").value);
		// At 1.4 seconds the menu is up but its close button is still hidden. 0.2 seconds later
		// the close button can be used and the countdown has dropped from 10 to between 7.2 and
		// 7.3.
		Run ("wait 1.4");
		Assert.Equal (1f, Find<CanvasGroup> ("ContinueMenu").alpha);
		Assert.Equal (0f, Find<CanvasGroup> ("ContinueClose").alpha);
		Run ("wait 0.2");
		Assert.True (Find<CanvasGroup> ("ContinueClose").interactable);
		Assert.InRange (Find<Slider> ("ContinueIndicator").value, 7.2f, 7.3f);
		Run ("call GameManager AcceptContinue", "wait 0.5");
		Assert.Equal (1f, Find<CanvasGroup> ("ResumeMenu").alpha);
		Run ("call GameManager pauseGame", "wait 2.1");
		Assert.Equal ((true, false, 3f), (GameManager.inGame, GameManager.isPaused, Find<Slider> ("Health").value));
		// A continued round is not counted. The second death ends it without another offer and
		// counts one game.
		Assert.Equal (0, CloudVariables.gamesPlayed);
		Die (30);
		Assert.Equal (1, CloudVariables.gamesPlayed);
	}

	[Fact]
	public void ContinueIsOfferedOnlyAboveTheMinimumAndEndsOnSkipOrCountdown ()
	{
		Play (0);
		// A score of 10 gets no offer and is counted at once, while 11 gets one. An unanswered
		// offer ends within 4.6 seconds, a skipped video ends the game, and on a TV no offer is
		// made.
		Die (10);
		Assert.Equal (1, CloudVariables.gamesPlayed);
		Run ("call GameManager Restart", "wait 0.5");
		Die (11);
		Run ("wait 4.6");
		Assert.Equal (2, CloudVariables.gamesPlayed);
		Run ("call GameManager Restart", "wait 0.5");
		Die (11);
		UnityEngine.Advertisements.Advertisements.SkipVideos = true;
		Run ("call GameManager AcceptContinue");
		Assert.Equal ((3, false), (CloudVariables.gamesPlayed, GameManager.inGame));
		AndroidTvChecker.isTv = true;
		Run ("call GameManager Restart", "wait 0.5");
		Die (11);
		Assert.Equal (4, CloudVariables.gamesPlayed);
	}

	[Fact]
	public void ShareWritesTheCaptureAndSharesTheResult ()
	{
		Play (0);
		Die (0);
		var output = Run ("call SocialShare ShareScreenShot");
		var file = Path.Combine (Data, "screenshot.png");
		var png = File.ReadAllBytes (file);
		Assert.Equal (new byte[] { 137, 80, 78, 71 }, png [0..4]);
		// Joins bytes 16 to 19 and 20 to 23 as big-endian integers, which must be 600 and 315.
		Assert.Equal ((600, 315), ((png [16] << 24) | (png [17] << 16) | (png [18] << 8) | png [19], (png [20] << 24) | (png [21] << 16) | (png [22] << 8) | png [23]));
		Assert.Contains ("[Sharing] " + file + " | I scored 0 in Samurai Village! My best there is 0.", output);
		Assert.True (Achievements.sharing.IsUnlocked);
		// With the capture deleted, sharing still reports the path, but the file is not written
		// again.
		File.Delete (file);
		Assert.Contains ("[Sharing] " + file, Run ("call SocialShare ShareScreenShot"));
		Assert.False (File.Exists (file));
	}
}
