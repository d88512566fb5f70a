/*
 * Decides when to offer rewarded videos, interstitials and review prompts, and applies the timed
 * rewards those videos grant. The cloud-initialize callback stores a first-run date and primes the
 * speed-up timer. Start or resume reads the advertising ID and opt-out status, which set ad
 * consent, refresh the status text and initialize the ad provider. Each rewarded flow mutes audio,
 * shows a video and hands the result to a completion callback that applies the reward through GM
 * and unmutes. Grants are stamped with times and expire only when other code calls SpeedUpStatus
 * or TipReset; remote settings replace thresholds only with positive values.
 */
using System;
using CloudOnce;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

public class AdManager : MonoBehaviour

{
	/// <summary>
	/// Set by the first instance to wake; any later copy destroys its own GameObject.
	/// </summary>
	public static AdManager Instance;
	public GameManager GM;
	/// <summary>
	/// The interstitial needs gamesPlayed to exceed this count; with 5 plays it starts at 4, so the
	/// first ad can come at game 5.
	/// </summary>
	private int adNextTotalPlay;
	private TimeSpan sinceStart;
	private TimeSpan sinceLastInterstitial;

	public CanvasGroup noAdsButton;

	public GameObject tipButton;
	public Text OptStatus;
	public Text AdID;
	private bool noads;

	//speed up stuff
	private DateTime speedUpLastAsked;

	private TimeSpan speedUpDiff;
	public int adFrequencyMinutes = 5;
	public int adFrequencyPlays = 5;
	public int delayToFirstAdMinutes = 60;
	private DateTime speedUpLastGranted;

	private TimeSpan speedUpGrant;
	public int reviewFrequencyPlays = 8;
	public int reviewStartTotalScore = 200;

	public DOTweenAnimation SpeedUpMenu;
	public Text SpeedUpText;
	public int speedUpMinutes = 15;
	public int speedUpRejectMinutes = 5;

	//xtra life and SA
	private DateTime tipSAGranted;

	private TimeSpan sinceSAGrant;
	private DateTime tipLifeGranted;
	private TimeSpan sinceLifeGrant;
	/// <summary>
	/// Completed tip videos in the current cycle; reaching xtraLifeTips grants the extra life.
	/// </summary>
	private int tipCounter;

	public DOTweenAnimation ExtraMenu;
	public int xtraLifeMinutes = 20;
	public int xtraLifeTips = 3;
	public int xtraSAMinutes = 10;

	/* Player HP/Energy display */
	public Image Energy;

	public Image Health;
	public Text Info;

	private bool OptOut;
	public SceneLoader SL;

	private string adID;
	private bool disabledBySettings;
	private CloudOnce.CloudPrefs.CloudDateTime firstRunDate;

	private void Awake()

	{
		if (Instance == null) Instance = this;
		else if (Instance != this) Destroy(gameObject);

		// Taken from the inspector value in Awake, so a remote adFrequencyPlays only changes the
		// spacing after the first interstitial.
		adNextTotalPlay = adFrequencyPlays - 1;
		if (LeanLocalization.GetTranslationText("Recharge") != null)
			SpeedUpText.text = string.Format(LeanLocalization.GetTranslationText("Recharge"), speedUpMinutes);
	}

	private void OnEnable()
	{
		Cloud.OnInitializeComplete += InitializeComplete;
		RemoteSettings.Updated += HandleRemoteUpdate;
		LeanLocalization.OnLocalizationChanged += UpdateUnlockText;
	}

	private void OnDisable()
	{
		Cloud.OnInitializeComplete -= InitializeComplete;
		RemoteSettings.Updated -= HandleRemoteUpdate;
		LeanLocalization.OnLocalizationChanged -= UpdateUnlockText;
	}

	private void InitializeComplete()
	{
		var now = DateTime.Now;
		firstRunDate = new CloudPrefs.CloudDateTime("firstRun", PersistenceType.Lowest, now);

		// The stored value equals the time just taken only when the key had no value and fell back
		// to the default, so the first-run date is saved once.
		if (firstRunDate.Value == now) Cloud.Storage.Save();

		speedUPLastAskedReset();
	}

	public void speedUPLastAskedReset()

	{
		// Backdating by speedUpMinutes makes CallSpeedUp's strict elapsed check pass at once; with
		// 15 minutes, any later moment is more than 15 minutes past.
		speedUpLastAsked = DateTime.Now.AddMinutes(0 - speedUpMinutes);
	}

	private void HandleRemoteUpdate()

	{
		// Zero or missing keys return no positive value and keep the current setting.
		if (RemoteSettings.GetCount() > 0)
		{
			if (RemoteSettings.GetInt("adFrequencyMinutes") > 0)
				adFrequencyMinutes = RemoteSettings.GetInt("adFrequencyMinutes");
			if (RemoteSettings.GetInt("adFrequencyPlays") > 0)
				adFrequencyPlays = RemoteSettings.GetInt("adFrequencyPlays");
			if (RemoteSettings.GetInt("delayToFirstAdMinutes") > 0)
				delayToFirstAdMinutes = RemoteSettings.GetInt("delayToFirstAdMinutes");
			if (RemoteSettings.GetInt("reviewFrequencyPlays") > 0)
				reviewFrequencyPlays = RemoteSettings.GetInt("reviewFrequencyPlays");
			if (RemoteSettings.GetInt("reviewStartTotalScore") > 0)
				reviewStartTotalScore = RemoteSettings.GetInt("reviewStartTotalScore");

			if (RemoteSettings.GetInt("speedUpMinutes") > 0)
				speedUpMinutes = RemoteSettings.GetInt("speedUpMinutes");
			if (RemoteSettings.GetInt("speedUpRejectMinutes") > 0)
				speedUpRejectMinutes = RemoteSettings.GetInt("speedUpRejectMinutes");

			if (RemoteSettings.GetInt("xtraLifeMinutes") > 0)
				xtraLifeMinutes = RemoteSettings.GetInt("xtraLifeMinutes");
			if (RemoteSettings.GetInt("xtraLifeTips") > 0)
				xtraLifeTips = RemoteSettings.GetInt("xtraLifeTips");
			if (RemoteSettings.GetInt("xtraSAMinutes") > 0)
				xtraSAMinutes = RemoteSettings.GetInt("xtraSAMinutes");
			// Overrides unlock scores 1 and 2 on SL, then lets SL refresh its text.
			if (RemoteSettings.GetInt("xxZUS") > 0) SL.UnlockScore[1] = RemoteSettings.GetInt("xxZUS");
			if (RemoteSettings.GetInt("xxHUS") > 0) SL.UnlockScore[2] = RemoteSettings.GetInt("xxHUS");

			SL.UpdateUnlockText();
		}
	}

	private void Start()

	{
		if (!AndroidTvChecker.IsAndroidOrFireTv())
		{
			// If tracking is off, the callback treats the player as opted out without asking
			// DataPrivacy.
			var requested = Application.RequestAdvertisingIdentifierAsync(
				(advertisingId, trackingEnabled, error) =>
				{
					Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
					disabledBySettings = !trackingEnabled;
					adID = advertisingId;

					if (trackingEnabled)
						DataPrivacy.FetchOptOutStatus(OnOptOutStatus);
					else
						OnOptOutStatus(true);
				}
			);

			// When the async request can't be made, opt-out status is fetched directly and
			// disabledBySettings keeps its previous value.
			if (!requested) DataPrivacy.FetchOptOutStatus(OnOptOutStatus);
			noads = PlayerPrefs.GetInt("ads", 0) > 0;
			hideNoAds(noads);
			tipButton.SetActive(true);
		}
		else
		{
			// On TV devices the flag defaults to 1, so ads stay removed unless a 0 was stored.
			noads = PlayerPrefs.GetInt("ads", 1) > 0;
			if (Advertisements.Instance != null) Advertisements.Instance.RemoveAds(noads);
		}
	}

	private void OnApplicationPause(bool pauseStatus)

	{
		// On resume, consent is read again and OnOptOutStatus initializes ads once more.
		if (!pauseStatus)
			Application.RequestAdvertisingIdentifierAsync(
				(advertisingId, trackingEnabled, error) =>
				{
					disabledBySettings = !trackingEnabled;
					adID = advertisingId;

					if (trackingEnabled)
						DataPrivacy.FetchOptOutStatus(OnOptOutStatus);
					else
						OnOptOutStatus(true);
				}
			);
	}

	private void OnOptOutStatus(bool optOut)

	{
		OptOut = optOut;
		if (Advertisements.Instance != null)
			/* Set the user consent value before calling Initialize.
			 * SetUserConsent can also be set after Initialize if the user consent is obtained after the Initialize call.
			 * https://docs.unity3d.com/Manual/UnityAnalyticsHandlingUserPrivacy.html#CurrentApproach */
			Advertisements.Instance.SetUserConsent(!optOut);

		// The text is refreshed before Initialize is called.
		UpdateUnlockText();
		if (Advertisements.Instance != null) Advertisements.Instance.Initialize();
	}

	private void UpdateUnlockText()
	{
		if (OptOut)

		{
			// A device-level limit shows a localized notice instead of the advertising ID.
			if (disabledBySettings)
			{
				if (AdID != null) AdID.text = LeanLocalization.GetTranslationText("LimitedbyDevice");
			}
			else
			{
				if (AdID != null) AdID.text = adID;
			}

			if (OptStatus != null)
				OptStatus.text = string.Format("{0}: <color=#EC1010FF>{1}</color>",
					LeanLocalization.GetTranslationText("CurrentStatus"),
					LeanLocalization.GetTranslationText("Non-personalizedAds"));
		} /* User can receive personalized ads */

		else
		{
			if (AdID != null) AdID.text = adID;
			if (OptStatus != null)
				OptStatus.text = string.Format("{0}: <color=#6FCB39FF>{1}</color>",
					LeanLocalization.GetTranslationText("CurrentStatus"),
					LeanLocalization.GetTranslationText("PersonalizedAds"));
		}
	}

	public void noAds()

	{
		// Persists the flag that Start reads on the next launch.
		PlayerPrefs.SetInt("ads", 1);
		noads = true;
		if (Advertisements.Instance != null) Advertisements.Instance.RemoveAds(noads);
		hideNoAds(noads);
	}

	private void hideNoAds(bool hide)
	{
		if (hide)
		{
			noAdsButton.alpha = 0f;
			noAdsButton.interactable = false;
			noAdsButton.blocksRaycasts = false;
		}
		else
		{
			noAdsButton.alpha = 1f;
			noAdsButton.interactable = true;
			noAdsButton.blocksRaycasts = true;
		}
	}

	public bool CallSpeedUp()

	{
		// Returns true only when all four conditions hold and the offer menu was shown.
		speedUpDiff = DateTime.Now - speedUpLastAsked;

		var pvideo = false;

		if (Advertisements.Instance != null) pvideo = Advertisements.Instance.IsRewardVideoAvailable();
		if (AndroidTvChecker.IsAndroidOrFireTv()) pvideo = false;

		if (CloudVariables.SAEverUsed && !GameManager.speedUpEnabled && speedUpDiff.TotalMinutes > speedUpMinutes &&
		    pvideo)
		{
			Debug.Log("show speedup interface");
			if (LeanLocalization.GetTranslationText("Recharge") != null)
				SpeedUpText.text = string.Format(LeanLocalization.GetTranslationText("Recharge"), speedUpMinutes);
			SpeedUpMenu.DORestart();
			AnalyticsEvent.AdOffer(true, null, "SpeedUp");
			return true;
		}

		return false;
	}

	public void SpeedUpStatus()

	{
		if (!GameManager.speedUpEnabled) return;

		speedUpGrant = DateTime.Now - speedUpLastGranted;
		// Speed-up lasts speedUpMinutes from the grant, but only ends when this is called.
		if (speedUpGrant.TotalMinutes > speedUpMinutes) GameManager.speedUpEnabled = false;
	}

	public void NoSpeedUp()

	{
		GameManager.speedUpEnabled = false;
		// Backdating lets the offer come back after speedUpRejectMinutes; with 15 and 5 it is set
		// 10 minutes back, so the check passes 5 minutes later.
		speedUpLastAsked = DateTime.Now.AddMinutes(speedUpRejectMinutes - speedUpMinutes);
		GM.startGame();
		Debug.Log("NoSpeedUp");
	}

	public void AcceptSpeedUp()

	{
		Debug.Log("AcceptSpeedUp");
		if (Advertisements.Instance.IsRewardVideoAvailable())
		{
			MasterAudio.MuteEverything();
			Advertisements.Instance.ShowRewardedVideo(SpeedUpComplete);
			AnalyticsEvent.AdStart(true, null, "SpeedUp");
		}
	}

	public void SpeedUpComplete(bool completed, string advertiser)

	{
		if (completed)
		{
			// Both stamps reset, so the offer stays hidden for the same window the speed-up lasts.
			speedUpLastAsked = speedUpLastGranted = DateTime.Now;
			GM.RewardedSpeedUp();
			AnalyticsEvent.AdComplete(true, advertiser, "SpeedUp");
		}
		else
		{
			GM.notRewardedSpeedUp();
			AnalyticsEvent.AdSkip(true, advertiser, "SpeedUp");
		}

		MasterAudio.UnmuteEverything();

		// The game starts whether or not the video was finished.
		GM.startGame();
	}

	public void AcceptContinue()

	{
		if (Advertisements.Instance.IsRewardVideoAvailable())
		{
			MasterAudio.MuteEverything();
			Advertisements.Instance.ShowRewardedVideo(ContinueComplete);
			AnalyticsEvent.AdStart(true, null, "Continue");
		}
	}

	public void ContinueComplete(bool completed, string advertiser)

	{
		if (completed)
		{
			GM.RewardedContinue();
			AnalyticsEvent.AdComplete(true, advertiser, "Continue");
		}
		else
		{
			GM.notRewardedContinue();
			AnalyticsEvent.AdSkip(true, advertiser, "Continue");
		}

		MasterAudio.UnmuteEverything();
	}

	public void AcceptTIP()

	{
		if (Advertisements.Instance != null && Advertisements.Instance.IsRewardVideoAvailable())
		{
			MasterAudio.MuteEverything();
			Advertisements.Instance.ShowRewardedVideo(TIPComplete);
			AnalyticsEvent.AdStart(true, null, "TIP");
		}
	}

	public void TIPComplete(bool completed, string advertiser)

	{
		if (completed)
		{
			// With 3 tips and 10 minutes, tip one gives extra SA for 10 minutes, tip two for 20,
			// and tip three gives the extra life; further tips only unlock the achievement.
			if (tipCounter < xtraLifeTips)
			{
				tipCounter++;
				if (tipCounter == xtraLifeTips)
				{
					PlayerHealth.MaxHP = 4;
					tipLifeGranted = DateTime.Now;
					Energy.enabled = false;
					Health.enabled = true;
					if (LeanLocalization.GetTranslationText("ExtraLife") != null)
						Info.text = string.Format(LeanLocalization.GetTranslationText("ExtraLife"), xtraLifeMinutes);
				}
				else
				{
					PlayerController.MaxSAC = 4;
					tipSAGranted = DateTime.Now;
					Energy.enabled = true;
					Health.enabled = false;
					if (LeanLocalization.GetTranslationText("ExtraSA") != null)
						Info.text = string.Format(LeanLocalization.GetTranslationText("ExtraSA"), xtraSAMinutes * tipCounter);
				}

				ExtraMenu.DORestart();
			}

			Achievements.devtip.Unlock();

			AnalyticsEvent.AdComplete(true, advertiser, "TIP");
		}
		else

		{
			AnalyticsEvent.AdSkip(true, advertiser, "TIP");
		}

		MasterAudio.UnmuteEverything();
	}

	public void TipReset()
	{
		// Nothing to expire while both values sit at their base of 3.
		if (PlayerController.MaxSAC == 3 && PlayerHealth.MaxHP == 3)
			return;

		if (PlayerHealth.MaxHP == 4)
		{
			sinceLifeGrant = DateTime.Now - tipLifeGranted;
			if (sinceLifeGrant.TotalMinutes > xtraLifeMinutes)
			{
				PlayerHealth.MaxHP = 3;
				// After the life expires, the counter goes back one step so the next tip grants
				// the life again.
				tipCounter = xtraLifeTips - 1;
			}
		}

		sinceSAGrant = DateTime.Now - tipSAGranted;
		// Checked against the current counter; with counter 2 and 10 minutes, SA resets 20 minutes
		// after the last SA grant and the cycle starts over.
		if (sinceSAGrant.TotalMinutes > (xtraSAMinutes * tipCounter))
		{
			PlayerController.MaxSAC = 3;
			tipCounter = 0;
		}
	}

	public void ShowInterstitialOrReview()

	{
		Debug.Log("TryInterstitial");
		// Reads firstRunDate, so InitializeComplete must have run first.
		sinceStart = DateTime.Now - firstRunDate.Value;
		sinceLastInterstitial = DateTime.Now - CloudVariables.interstitialShown;
		Debug.Log("NO-ADS: " + noads);
		var pinter = false;

		if (Advertisements.Instance != null) pinter = Advertisements.Instance.IsInterstitialAvailable();
		if (AndroidTvChecker.IsAndroidOrFireTv()) pinter = false;
		if (!noads && sinceStart.TotalMinutes > delayToFirstAdMinutes &&
		    sinceLastInterstitial.TotalMinutes > adFrequencyMinutes &&
		    CloudVariables.gamesPlayed > adNextTotalPlay && pinter)
		{
			Debug.Log("ShowInterstitial");
			// After game 7 with 5 plays, the threshold becomes 11, so the next ad needs game 12.
			adNextTotalPlay = CloudVariables.gamesPlayed + adFrequencyPlays - 1;
			// The ad is shown two seconds later through CallInterstitial.
			DOVirtual.DelayedCall(2, CallInterstitial);
			AnalyticsEvent.AdStart(false, null, "Interstitial");
		}

		else if (CloudVariables.totalScore > reviewStartTotalScore &&
		         CloudVariables.gamesPlayed % reviewFrequencyPlays == 0)
			DOVirtual.DelayedCall(1, NativeReviewRequest.RequestReview);
	}

	private void CallInterstitial()

	{
		MasterAudio.MuteEverything();

		Advertisements.Instance.ShowInterstitial(InterstitialClosed);
		// Stamped when shown and saved to the cloud, so the time gap holds across devices and
		// restarts.
		CloudVariables.interstitialShown = DateTime.Now;
		Cloud.Storage.Save();
	}

	public void InterstitialClosed(string advertiser)

	{
		// Undoes the mute made in CallInterstitial.
		MasterAudio.UnmuteEverything();
		AnalyticsEvent.AdComplete(false, advertiser, "Interstitial");
	}

	public void logSceneVisit(string scene)

	{
		AnalyticsEvent.ScreenVisit(scene);
	}
}
