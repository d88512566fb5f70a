/*
 * Runs one round of play as a Unity component: it prepares a scene, starts and pauses play,
 * handles game over with an optional ad-funded continue, and records results to cloud saves. Round
 * state lives in static fields such as score, inGame, isPaused, speedUpEnabled and currentScene,
 * and each phase change is broadcast through the static OnGameStatus event. A round normally goes
 * initScene, then startGame once startInfo has faded to zero alpha, then GameOver when
 * PlayerHealth reports a death, which either opens the continue countdown or goes straight to
 * GameEnded. Pausing toggles through pauseGame, and resuming runs as a coroutine with a countdown
 * in unscaled time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using CloudOnce;
using InControl;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Reset to zero by initScene and startGame; read by GameOver against MinContinueScore, by
	/// RankCalc, and by GameEnded when it saves to the cloud.
	/// </summary>
	public static int score;
	/// <summary>
	/// Set by RewardedSpeedUp and cleared by notRewardedSpeedUp; while true, ReStartDelayed starts
	/// the next round without consulting AdManager.
	/// </summary>
	public static bool speedUpEnabled;
	public static string rankNo;
	public static string rankLabel;
	public static bool inGame = false;
	public static bool isPaused = false;
	/// <summary>
	/// True for the whole two seconds of resumeGame; it blocks Restart, the back-key exit and
	/// further pause toggles, so the coroutine cannot run twice at once.
	/// </summary>
	private bool resuming = false;
	public Text PauseTimer;
	
	/// <summary>
	/// Allows one continue per round: startGame clears it and RewardedContinue sets it.
	/// </summary>
	private bool continueUsed = false;
	/// <summary>
	/// The score must be strictly greater than this, so with the default of 10 a score of 11
	/// qualifies and 10 does not.
	/// </summary>
	public int MinContinueScore = 10;
		
	public CanvasGroup startInfo;
	public DOTweenAnimation pauseMenu;
	public DOTweenAnimation GameEndMenu;
	public DOTweenAnimation ContinueMenu;
	public DOTweenAnimation resumeMenu;
	public DOTweenAnimation GameOverMenu;
	public Slider indicator;
	public CanvasGroup inGameUI;
	public CanvasGroup CloseButton;
	/// <summary>
	/// The OnKill callback nulls this field, which lets NoContinue and AcceptContinue tell whether
	/// a countdown is still running.
	/// </summary>
	private Tween continueTween;
	public SocialShare social;
	public SceneLoader SL;
	public Replay Replay;
	/// <summary>
	/// Captured in initScene; pausing halves the playlist volume from this value, and startGame and
	/// resumeGame restore it.
	/// </summary>
	private float playlistOldVolume;
	/// <summary>
	/// Set to sceneID minus 2; it indexes sceneNames and picks the cloud high-score slot, so
	/// sceneID 3 gives index 1.
	/// </summary>
	public static int currentScene;
	public string[] sceneNames;
	
	private float permissionTimer;
	/// <summary>
	/// Reused for each analytics event and cleared before it is refilled.
	/// </summary>
	Dictionary<string, object> customParams = new Dictionary<string, object>();

	public delegate void OnGameHandler(Status status);
	public static event OnGameHandler OnGameStatus;

	public enum Status
	{
		Init,
		Start,
		TogglePause,
		End,
		Continue,
		EndGUI
	}
	
	/// <summary>
	/// Digits shown by the resume countdown.
	/// </summary>
	private readonly string timer1 = "1";
	private readonly string timer2 = "2";
	private readonly string timer3 = "3";
	
	void OnEnable()
	{
		InControl.InputManager.OnDeviceDetached += OnDeviceDetached;
		PlayerHealth.OnPlayerDied += GameOver;
	}
	
	void OnDisable()
	{
		InControl.InputManager.OnDeviceDetached -= OnDeviceDetached;
		PlayerHealth.OnPlayerDied -= GameOver;
	}
	
	void Update()
	{		
		// The controller Command button and the Escape key do the same thing: pause during play.
		// Otherwise, including while already paused, they return to the home scene, unless the
		// resume countdown is running.
		if (InControl.InputManager.ActiveDevice is UnityInputDevice && InControl.InputManager.ActiveDevice.CommandWasPressed)
		{
			if (inGame && !isPaused)
			{
				pauseGame();
			}
			else if(!resuming)
			{
				MasterAudio.PlaySoundAndForget("UI_Click_Distinct_mono");
				endScene();
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if (inGame && !isPaused)
			{
				pauseGame();
			}
			else if(!resuming)
			{
				MasterAudio.PlaySoundAndForget("UI_Click_Distinct_mono");
				endScene();
			}
		}
	
	}
	void OnDeviceDetached(InputDevice inputDevice)
	{
		// Pauses only when a single device remains after the detach; pauseGame itself does nothing
		// outside a round.
		if (!isPaused && InputManager.Devices.Count == 1)
		{
			pauseGame();
		}
	}


	void OnApplicationPause(bool paused)
	{
		if (paused && !isPaused)
		{
			// With Replay.autoRec set, backgrounding within the first second after startGame does
			// not pause: starting at 20.0 and backgrounding at 20.5 is skipped, while 21.2 pauses.
			// The quick flag snaps the pause menu open instead of animating it.
			if(!Replay.autoRec || permissionTimer+1f<Time.time)
			{
				pauseGame(true);
			}
		}
	}
		
	public void initScene(int sceneID)
	{
		Debug.Log("initScene");
		// Scene build indexes are offset by 2 from the level index used everywhere else.
		currentScene =sceneID-2;
		score = 0;
		if (OnGameStatus != null) { OnGameStatus(Status.Init); }
		
		pauseMenu.DORewind();
		GameEndMenu.DORewind();
		ContinueMenu.DORewind();
		GameOverMenu.DORewind();
		
		inGameUI.alpha=1;
		startInfo.alpha = 1;
		startInfo.blocksRaycasts = true;
		startInfo.interactable = true;
		
		
		// A controller device hides the on-screen controls and shows mfiInfo instead; any other
		// device does the reverse.
		if (InControl.InputManager.ActiveDevice.DeviceClass == InControl.InputDeviceClass.Controller)
		{
			GameController.currentControls.SetActive(false);
			mfiInfo.SetActive(true);
		}
		else
		{
			GameController.currentControls.SetActive(true);
			mfiInfo.SetActive(false);
		}
	
		
		if (MasterAudio.OnlyPlaylistController.CurrentPlaylist.playlistName != "Music")
		{
			MasterAudio.ChangePlaylistByName("Music");		
		}
		playlistOldVolume = MasterAudio.PlaylistMasterVolume;
		MasterAudio.PlaySoundAndForget("ambiance");
		
		AdManager.Instance.SpeedUpStatus();
		AdManager.Instance.TipReset();
		
		// Leaves the start panel non-interactive while AdManager reports that it is asking for a
		// speed-up.
		startInfo.interactable = !AdManager.Instance.CallSpeedUp();
	}
	
	
	public void startGame()
	{
		Debug.Log("startGame");
		
		// Starts only when no round is running and the start panel has fully faded to exactly zero
		// alpha; otherwise it just re-enables that panel.
		if(!inGame && startInfo.alpha==0)
		{
			if (OnGameStatus != null) { OnGameStatus(Status.Start); }
			InControl.TouchManager.ControlsEnabled = true;
			Time.timeScale = PlayerController.myTimeScale;
			continueUsed = false;
			isPaused = false;
			inGame = true;
			score = 0;
			
			if (MasterAudio.OnlyPlaylistController.PlaylistState == PlaylistController.PlaylistStates.Stopped)
			{
				MasterAudio.RestartPlaylist();	
			}
			// Restores the volume in case a pause left it halved.
			MasterAudio.PlaylistMasterVolume = playlistOldVolume;	
			
			permissionTimer = Time.time;
			
			customParams.Clear();
			customParams.Add("level_name",sceneNames[currentScene]);
			AnalyticsEvent.GameStart(customParams);
		}
		else
		{
			startInfo.interactable = true;
		}
	}
	
	
	public void Restart()
	{
		if(!resuming)
		{	
			inGame = false;
			// The true argument makes the delay ignore timeScale, so the restart still fires while
			// time is frozen at zero after a pause or game over.
			DOVirtual.DelayedCall(0.1f, ReStartDelayed,true);
		}
	}
	
	
	private void ReStartDelayed()
	{
		Debug.Log("ReStart");
		
		pauseMenu.DORewind();
		GameOverMenu.DORewind();
		GameEndMenu.DORewind();
		
		if (inGameUI.alpha != 1)
		{
			inGameUI.DOFade(1, 0.5f).SetUpdate(true);
		}

		
		// End and then Init are sent so listeners tear down the old round before resetting for the
		// new one.
		if (OnGameStatus != null) { OnGameStatus(Status.End); Debug.Log("GameEnded ReStart");}
		if (OnGameStatus != null) { OnGameStatus(Status.Init); }
		MasterAudio.StopBus("SFX");
		
		// The next round starts at once unless speed-up is off and AdManager.CallSpeedUp returns
		// true, in which case GameEndMenu is shown instead.
		if(speedUpEnabled)
		{
			startGame();
		}
		else
		{
			if (!AdManager.Instance.CallSpeedUp())
			{
				startGame();
			}	
			else
			{
				GameEndMenu.DORestart();
			}
		}
	}
	
	/// <summary>
	/// Sends End, resets AdManager's speed-up prompt, stops sound effects and loads the home scene
	/// through SL.
	/// </summary>
	public void endScene()
	{
		Debug.Log(Time.timeScale);
		
		if (OnGameStatus != null) { OnGameStatus(Status.End); Debug.Log("endGame"); }
	
		inGame = false;
		AdManager.Instance.speedUPLastAskedReset();
		MasterAudio.StopBus("SFX");
		SL.HomeScene();
	}
	
	public void pauseGame(bool quick=false)
	{
		if (inGame)
		{
			Debug.Log("pause/resume " + isPaused + " " + resuming);
			// The first call freezes time, disables touch input, halves the music and pauses the
			// SFX bus. A call while paused starts resumeGame instead.
			if (!isPaused && !resuming)
			{

				isPaused = true;
				InControl.TouchManager.ControlsEnabled = false;
				Time.timeScale = 0;
				if (OnGameStatus != null) { OnGameStatus(Status.TogglePause); }
				MasterAudio.PlaylistMasterVolume = playlistOldVolume * 0.5f;
				
	
				MasterAudio.PauseBus("SFX");

				if (!quick)
				{
					pauseMenu.DORestart();
				}
				else
				{
					pauseMenu.DOComplete();
				}
	
			}
			else if (!resuming)
			{
				StartCoroutine(resumeGame());
			}
		}
	}
	
	/// <summary>
	/// WaitForSecondsRealtime is needed because timeScale is still zero. After half a second for
	/// the menus to reverse, it shows 3, 2 and 1 for half a second each, about two seconds in
	/// total, and then restores time, input and audio.
	/// </summary>
	IEnumerator resumeGame()
	{
		resuming = true;
		
		pauseMenu.DOPlayBackwards();
		GameEndMenu.DOPlayBackwards();
		ContinueMenu.DOPlayBackwards();
		resumeMenu.DOPlayBackwards();

		
		yield return new WaitForSecondsRealtime(0.5f);
		
		PauseTimer.enabled=true;
		PauseTimer.text = timer3;
		MasterAudio.PlaySoundAndForget("UI_Beep_Double_Alternative_stereo");
		yield return new WaitForSecondsRealtime(0.5f);
		PauseTimer.text = timer2;
		MasterAudio.PlaySoundAndForget("UI_Beep_Double_Alternative_stereo");
		yield return new WaitForSecondsRealtime(0.5f);
		PauseTimer.text = timer1;
		MasterAudio.PlaySoundAndForget("UI_Beep_Double_Alternative_stereo");
		yield return new WaitForSecondsRealtime(0.5f);
		PauseTimer.enabled=false;

		resuming = false;
		isPaused = false;
		InControl.TouchManager.ControlsEnabled = true;
		Time.timeScale = PlayerController.myTimeScale;
		
		MasterAudio.UnmuteEverything();
		
		MasterAudio.PlaylistMasterVolume = playlistOldVolume;	
		
		MasterAudio.UnpauseBus("SFX");

		// The same TogglePause status used when pausing tells listeners that play has resumed.
		if (OnGameStatus != null) { OnGameStatus(Status.TogglePause); }
		
	}


	public GameObject mfiInfo;
	
	/// <summary>
	/// Freezes time and input, sets the rank and captures the screen. A continue is offered only if
	/// none was used this round, the score beats MinContinueScore, a rewarded video is available
	/// and the device is not Android TV or Fire TV.
	/// </summary>
	public void GameOver()
	{
		Debug.Log("GameOver");
		
		isPaused = true;
		InControl.TouchManager.ControlsEnabled = false;
		
		Time.timeScale = 0;
		if (OnGameStatus != null) { OnGameStatus(Status.TogglePause); }

		
		RankCalc();
		social.CaptureRenderTexture();
		
		bool adsrewardavaiable = false;
        if (Advertisements.Instance != null)//Ad might not be instantiated
        {
            adsrewardavaiable = Advertisements.Instance.IsRewardVideoAvailable();
        }
		
		if (AndroidTvChecker.IsAndroidOrFireTv())
		{
			adsrewardavaiable = false;
		}
		
		if (!continueUsed && score > MinContinueScore && adsrewardavaiable)
		{
			CloseButton.interactable = false;
			CloseButton.blocksRaycasts = false;
			CloseButton.alpha = 0;
			indicator.value = 10;
			
			ContinueMenu.GetComponent<CanvasGroup>().blocksRaycasts = true;
			ContinueMenu.DORestart();
			GameEndMenu.DORestart();
			// The indicator runs linearly from 10 to 0 over four unscaled seconds, after a
			// half-second delay.
			continueTween = DOVirtual.Float(10f, 0f, 4f, countdownUpdate).OnComplete(countdownEnd).SetUpdate(true).SetDelay(0.5f).SetEase(Ease.Linear).OnKill(() => { continueTween = null; });
			timer = MasterAudio.PlaySound("timer");
			
			AnalyticsEvent.AdOffer(true, null, "Continue");
		}
		else
		{
			GameEnded(true);
		}
	}


	/// <summary>
	/// The value falls 2.5 units per second, so dropping below 7.5 shows the close button one
	/// second into the countdown.
	/// </summary>
	private void countdownUpdate(float f)
	{
		indicator.value = f;
		if (!CloseButton.interactable && f>0 && f < 7.5)
		{
			CloseButton.interactable = true;
			CloseButton.blocksRaycasts = true;
			CloseButton.DOFade(1,0.25f).SetUpdate(true);
		}
		
	}

	PlaySoundResult timer;
	
	/// <summary>
	/// Runs when the countdown tween completes or is called from NoContinue. It passes false
	/// because GameOver has already restarted GameEndMenu.
	/// </summary>
	private void countdownEnd ()
	{
		Debug.Log("countdownEnd");
		timer.ActingVariation.Stop();
		ContinueMenu.GetComponent<CanvasGroup>().blocksRaycasts = false;
		ContinueMenu.DOPlayBackwards();
		
		GameEnded(false);
	}
	
	/// <summary>
	/// Reads the stored score for slots 0 to 2 and returns 0 for any other scene. Each assignment
	/// counts one game played and unlocks milestone achievements at exactly 1, 50, 100, 250 and 500
	/// games.
	/// </summary>
	private int cloudHighScore
	{
		get
		{
			switch(currentScene)
			{
				case 0:
					return CloudVariables.highScore0;
				case 1:
					return CloudVariables.highScore1;
				case 2:
					return CloudVariables.highScore2;
			}
			return 0;

		}

		set
		{
			CloudVariables.gamesPlayed++;
			if (CloudVariables.gamesPlayed == 1)
			{
				Achievements.first.Unlock();
			}
			
			if (CloudVariables.gamesPlayed == 50)
			{
				Achievements.relentless.Unlock();
			}
			
			if (CloudVariables.gamesPlayed == 100)
			{
				Achievements.diehard.Unlock();
			}
			if (CloudVariables.gamesPlayed == 250)
			{
				Achievements.vengeance.Unlock();
			}
			if (CloudVariables.gamesPlayed == 500)
			{
				Achievements.unstoppable.Unlock();
			}
			
			
			// A positive value is added to the running total, stored in the current scene's slot
			// and submitted to that scene's leaderboard and to the total leaderboard.
			if(value>0)
			{
				CloudVariables.totalScore += value;
				
				switch(currentScene)
				{
					case 0:
						CloudVariables.highScore0 = value;
						Leaderboards.samurai.SubmitScore(value);
						break;
					case 1:
						CloudVariables.highScore1 = value;
						Leaderboards.zombie.SubmitScore(value);
						break;
					case 2:
						CloudVariables.highScore2 = value;
						Leaderboards.hero.SubmitScore(value);
						break;
				}
				Leaderboards.totalScore.SubmitScore(CloudVariables.totalScore);
				
				// Comparing against UnlockScore minus 1 means a total equal to the threshold
				// unlocks: a threshold of 500 unlocks at exactly 500.
				if(CloudVariables.totalScore>SL.UnlockScore[0]-1)
				{
					Achievements.getin.Unlock();
					AnalyticsEvent.AchievementUnlocked("getin");
				}
				if(CloudVariables.totalScore>SL.UnlockScore[1]-1)
				{
					Achievements.zombie.Unlock();
					AnalyticsEvent.AchievementUnlocked("zombie");
				}
				if(CloudVariables.totalScore>SL.UnlockScore[2]-1)
				{
					Achievements.theone.Unlock();
					AnalyticsEvent.AchievementUnlocked("theone");
				}
			}
			// The save runs even when the score is zero, so the games-played count is kept.
			Cloud.Storage.Save();
		}
	}
	
	
	private void GameEnded(bool direct = false)
	{
		Debug.Log("GameEnded Main");
		// Unfreezes time, because GameOver left it at zero.
		Time.timeScale = 1;
		inGame = false;
		
		// This assignment goes through the cloudHighScore setter, which updates the cloud
		// counters, leaderboards and achievements.
		cloudHighScore = score;
		
		if (OnGameStatus != null) { OnGameStatus(Status.End); }

        if (direct)
		{
			GameEndMenu.DORestart();
		}
		GameOverMenu.DORestart();
		inGameUI.DOFade(0, 0.5f).SetUpdate(true);

		
		
		if (OnGameStatus != null) { OnGameStatus(Status.EndGUI); }
		
		AdManager.Instance.ShowInterstitialOrReview();
		AdManager.Instance.SpeedUpStatus();
		AdManager.Instance.TipReset();
		
		AnalyticsEvent.GameOver(sceneNames[currentScene]);
	}

	public void NoContinue()
	{
		// Completing the tween fires its OnComplete, countdownEnd; if no countdown is running,
		// countdownEnd is called directly.
		if (continueTween != null && !continueTween.IsComplete())
		{
			continueTween.Complete();
			Debug.Log("Complete continueTween");
		}
		else
		{
			countdownEnd();
		}	

	}
	
	public void AcceptContinue()
	{
		// Kill, unlike Complete, does not fire OnComplete, so neither countdownEnd nor GameEnded
		// runs here.
		if (continueTween != null && !continueTween.IsComplete())
		{
			continueTween.Kill();
			timer.ActingVariation.Stop();
			Debug.Log("Kill continueTween");	
		}
		ContinueMenu.DOPlayBackwards();
		AdManager.Instance.AcceptContinue();
	}	
	

	
	/// <summary>
	/// Reopens the round and marks the continue as used. isPaused and timeScale stay as GameOver
	/// left them until the resume menu flow changes them.
	/// </summary>
	public void RewardedContinue()
	{
		Debug.Log("RewardedContinue");
		inGame = true;
		if (OnGameStatus != null) { OnGameStatus(Status.Continue); }
		continueUsed = true;
		resumeMenu.DORestart();
	
	}
	public void notRewardedContinue()
	{
		Debug.Log("notRewardedContinue");
		GameEnded();	
	}
	
	public void RewardedSpeedUp()
	{
		Debug.Log("RewardedSpeedUp");
		speedUpEnabled = true;
		// Init is sent again so listeners pick up the speed-up.
		if (OnGameStatus != null) { OnGameStatus(Status.Init); }
	}
	public void notRewardedSpeedUp()
	{
		Debug.Log("notRewardedSpeedUp");
		speedUpEnabled = false;
	}
	
	/// <summary>
	/// Score bands are 10 points wide below 50 and 100 points wide up to 1000, and a lower rank
	/// number means a better rank. For example, 250 gives Veteran, rank 9, and each call unlocks
	/// the achievement for that band.
	/// </summary>
	public void RankCalc()
	{
		if (score < 10) { rankLabel = "Rookie"; rankNo = "16"; Achievements.rookie.Unlock(); }
		else if (score < 20) { rankLabel = "Novice"; rankNo = "15"; Achievements.novice.Unlock(); }
		else if (score < 30) { rankLabel = "Amateur"; rankNo = "14"; Achievements.amateur.Unlock();  }
		else if (score < 40) { rankLabel = "Apprentice"; rankNo = "13"; Achievements.apprentice.Unlock(); }
		else if (score < 50) { rankLabel = "Trainee"; rankNo = "12"; Achievements.trainee.Unlock(); }
		else if (score < 100) { rankLabel = "Skilled"; rankNo = "11"; Achievements.skilled.Unlock(); }
		else if (score < 200) { rankLabel = "Expert"; rankNo = "10"; Achievements.expert.Unlock(); }
		else if (score < 300) { rankLabel = "Veteran"; rankNo = "9"; Achievements.veteran.Unlock(); }
		else if (score < 400) { rankLabel = "Fanatic"; rankNo = "8"; Achievements.fanatic.Unlock(); }
		else if (score < 500) { rankLabel = "Professional"; rankNo = "7"; Achievements.professional.Unlock(); }
		else if (score < 600) { rankLabel = "Specialist"; rankNo = "6"; Achievements.specialist.Unlock(); }
		else if (score < 700) { rankLabel = "Master"; rankNo = "5"; Achievements.master.Unlock();  }
		else if (score < 800) { rankLabel = "Champion"; rankNo = "4"; Achievements.champion.Unlock();}
		else if (score < 900) { rankLabel = "Elite"; rankNo = "3"; Achievements.elite.Unlock(); }
		else if (score < 1000) { rankLabel = "Invincible"; rankNo = "2"; Achievements.invincible.Unlock(); }
		else { rankLabel = "Legend"; rankNo = "1"; Achievements.legend.Unlock(); }
	}
}
