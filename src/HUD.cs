/*
 * Drives the in-game and end-of-round HUD from static game state and three static events: game
 * status, health updates and special-attack status. Update polls the score and wave to animate
 * score punches, combo and special-attack grant popups and the level label. The handlers animate
 * the health bar, the special-attack clock and energy bar, the rank stamp and the end-screen score
 * layout through DOTween. Tweens that must be stopped or restarted from elsewhere are tagged with
 * numeric ids or kept in the Tween fields, which Init and End kill. The high score is read per
 * scene from CloudOnce variables.
 */
using CloudOnce;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Lean.Localization;
using TapticPlugin;
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
	public Text score, HighScore, topScore, level;
	public Slider health, healthShadow, energy, energyShadow;
	public Image clock;
	/// <summary>
	/// The miss popup, the score-multiplier popup and the new-special-attack popup are each faded
	/// in and out through their group alpha.
	/// </summary>
	public CanvasGroup miss,
	              multiplier,
	              newSA;
	public Image hitFX;
	public Text Rank;
	public RectTransform Stamp, photoFrame;
	/// <summary>
	/// Start positions and scales the popups, stamp and photo frame are snapped back to before each
	/// animation; the stamp starts four times larger and offset, then shrinks onto its target.
	/// </summary>
	private Vector3
	              missReset = new Vector3 (0, 40, 0),
	              newSAReset = new Vector3 (0, 20, 0),
	              clockPunch = new Vector3 (0.5f, 0.5f, 0),
	              scorePunch = new Vector3 (0.1f, 0.1f, 0),
	              photoShakeAmount = new Vector3 (0, 0, 4),
	              photoRotationReset = new Vector3 (0, 0, -18),
	              stampScaleReset = new Vector3 (4f, 4f, 4f),
	              stampPositionReset = new Vector3 (-150, 150, 0),
	              stampPositionTarget = new Vector3 (60, -50, 0);
	private Vector2 scorePositionReset = new Vector2 (0, -8), scorePositionTarget = new Vector2 (0, -30), hscorePositionReset = new Vector2 (0, 10), hscorePositionTarget = new Vector2 (0, -15);
	private Vector3 scoreScaleReset = new Vector3 (0.66f, 0.66f);
	public AnimationCurve alert;
	public Color topNormal, topBest, hitColor, energyShadowColor;
	private Tween clockTween;
	/// <summary>
	/// Last values shown, so Update and the status handlers can detect changes; oldHighScore is
	/// captured at Init so the end screen can tell whether this round set a new top.
	/// </summary>
	private int oldScore = 0, oldHighScore = 0, oldLevel = 0;
	public int specialAttackGrantScore = 100;
	public RectTransform clockContainer;
	public CanvasGroup clockCanvas;
	public Image energyImg;
	private Sequence stampSequence, scoreSequence;
	private Tween photoTween;
	private Tween bestShake;
	private bool speedupPrevState;


	/// <summary>
	/// The events are static, so unsubscribing in OnDisable keeps them from calling into a disabled
	/// or destroyed HUD.
	/// </summary>
	private void OnEnable ()
	{
		GameManager.OnGameStatus += GameStatus;
		PlayerHealth.OnHealthUpdate += HandleOnHealthUpdate;
		PlayerController.OnSpecialAttack += OnSpecialAttack;
	}
	private void OnDisable ()
	{
		GameManager.OnGameStatus -= GameStatus;
		PlayerHealth.OnHealthUpdate -= HandleOnHealthUpdate;
		PlayerController.OnSpecialAttack -= OnSpecialAttack;
	}

	/// <summary>
	/// On init, both bars jump to the value and any pending time-scale restore (id 6) is cancelled.
	/// On a hit, the shadow bar is left alone, the red flash (id 5) restarts, and the game freezes
	/// for half a real-time second.
	/// </summary>
	void HandleOnHealthUpdate (int newHealth, bool init)
	{
		health.value = newHealth;
		if (init) {
			healthShadow.value = newHealth;
			DOTween.Kill (6);
			Debug.Log ("KILL TS");
		} else {
			DOTween.Kill (5);

			hitFX.enabled = true;
			hitFX.color = hitColor;
			hitFX.DOFade (0, 1).SetEase (Ease.InQuad).SetUpdate (true).SetId (5).OnComplete (delegate() {
				hitFX.enabled = false;
			});

			if (GameController.haptic) {
				TapticManager.Impact (ImpactFeedback.Heavy);
				AndroidManager.HapticFeedback ();
			}
			if (GameController.vibration) {
				Handheld.Vibrate ();
			}
			DOTween.Kill (6);
			// The game's time scale, not the current one, which a hit-stop still running holds at 0.
			float gameTimeScale = PlayerController.myTimeScale;
			Time.timeScale = 0f;
			// The delayed call ignores time scale and uses unscaled updates, so it still fires
			// while Time.timeScale is 0.
			DOVirtual.DelayedCall (0.5f, delegate() {
				Time.timeScale = gameTimeScale;
			}, true).SetUpdate (true).SetId (6);
			Debug.Log ("SET TS");

		}

	}

	/// <summary>
	/// Active completes any running clock tween and shows a full clock; Start drains the clock over
	/// 3 seconds; End refills it over the given duration and then announces availability; Miss
	/// plays the popup; NA flashes whichever resource is lacking.
	/// </summary>
	void OnSpecialAttack (PlayerController.SAttack status, float duration)
	{
		if (status == PlayerController.SAttack.Active) {
			if ((clockTween != null) && (!clockTween.IsComplete ())) {
				clockTween.Complete ();
				Debug.Log ("Complete clockTween");
			}
			energy.value = PlayerController.SAC;
			energyShadow.value = PlayerController.MaxSAC;
			clock.fillAmount = 1;
			miss.alpha = 0;
		} else if (status == PlayerController.SAttack.Start) {
			Debug.Log ("Start clockTween");
			energy.value = PlayerController.SAC;
			clockTween = clock.DOFillAmount (0, 3f).SetEase (Ease.Linear).OnKill (() => {
				clockTween = null;
			});
		} else if (status == PlayerController.SAttack.End) {
			Debug.Log ("End clockTween");
			clockTween = clock.DOFillAmount (1, duration).SetEase (Ease.Linear).OnComplete (SpecialAvailable).OnKill (() => {
				clockTween = null;
			});
		} else if (status == PlayerController.SAttack.Miss) {
			// Ids 1 to 4 let the Start status kill a miss popup still playing from the previous
			// round.
			miss.DOFade (1, 0.2f).SetUpdate (true).SetId (1);
			miss.transform.localPosition = missReset;
			miss.transform.localScale = Vector3.one;
			miss.DOFade (0, 0.2f).SetUpdate (true).SetDelay (0.6f).SetId (2).OnComplete (() => {
				miss.alpha = 0;
			});
			miss.transform.DOLocalMoveY (30, 0.7f).SetEase (Ease.OutElastic).SetUpdate (true).SetId (3);
			miss.transform.DOScale (1.5f, 0.2f).SetUpdate (true).SetDelay (0.6f).SetId (4);
			if (GameController.haptic) {
				TapticManager.Impact (ImpactFeedback.Midium);
				AndroidManager.HapticFeedback ();
			}
		} else if (status == PlayerController.SAttack.NA) {


			// Completing id 8 first restores full alpha, so the From fade starts from opaque
			// rather than from a flash already half-way through.
			if (PlayerController.SAC == 0) {
				DOTween.Complete (8);
				energyImg.DOFade (0, 0.2f).SetEase (Ease.InOutFlash).From ().SetLoops (2).SetUpdate (true).SetId (8);
			}
			if (!PlayerController.allowSpecialAttack) {
				DOTween.Complete (9);
				clockCanvas.DOFade (0, 0.2f).SetEase (Ease.InOutFlash).From ().SetLoops (2).SetUpdate (true).SetId (9);
			}
		}
	}

	/// <summary>
	/// Punches the clock once with a sound; the scale is set back to one afterwards so repeated
	/// punches cannot drift.
	/// </summary>
	void SpecialAvailable ()
	{
		clockContainer.DOPunchScale (clockPunch, 1f).OnPlay (() => {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("special_available");
		}).OnComplete (() => {
			clockContainer.localScale = Vector3.one;
		});
	}

	/// <summary>
	/// Init resets the score, level, top score, stamp and end-screen tweens; Start clears leftover
	/// label and miss tweens; EndGUI builds the rank stamp and end-screen score layout; TogglePause
	/// pauses or resumes the hit freeze; End kills the end-screen tweens.
	/// </summary>
	void GameStatus (GameManager.Status status)
	{
		if (status == GameManager.Status.Init) {
			score.text = GameManager.score.ToString ();
			oldLevel = 0;
			level.text = string.Empty;
			topScore.text = string.Format ("TOP {0}", cloudHighScore);
			if ((scoreSequence != null) && (scoreSequence.IsActive ())) {
				scoreSequence.Kill ();
			}
			if ((stampSequence != null) && (stampSequence.IsActive ())) {
				stampSequence.Kill ();
			}
			if ((photoTween != null) && (photoTween.IsActive ())) {
				photoTween.Kill ();
			}
			if ((bestShake != null) && (bestShake.IsActive ())) {
				bestShake.Kill ();
			}
			// The stamp is only moved back if it was shrunk by a previous end screen.
			if (Stamp.localScale.x != stampScaleReset.x) {
				Stamp.anchoredPosition = stampPositionReset;
				Stamp.localScale = stampScaleReset;
			}
			// The end-screen score sequence has no OnKill, so the field stays set after that
			// round; a non-null value here means the score was enlarged and must animate back to
			// the in-game layout. This sequence clears the field when it is killed, so the next
			// Init skips it.
			if (scoreSequence != null) {
				Shake.Instance.ShakeKill ();
				scoreSequence = DOTween.Sequence ();
				scoreSequence.Append (score.rectTransform.DOScale (0.66f, 0.3f));
				scoreSequence.Join (score.rectTransform.DOAnchorPos (scorePositionReset, 0.3f));
				scoreSequence.Join (HighScore.rectTransform.DOAnchorPos (hscorePositionReset, 0.3f));
				scoreSequence.OnKill (() => {
					scoreSequence = null;
				});
			}
			// The sound and punch play only when speed-up turns on, not on every Init while it
			// stays on.
			if (GameManager.speedUpEnabled) {
				clock.color = topBest;
				if (!speedupPrevState) {
					SpecialAvailable ();
				}
				speedupPrevState = true;
			} else {
				clock.color = topNormal;
				speedupPrevState = false;
			}
			oldHighScore = cloudHighScore;

		} else if (status == GameManager.Status.Start) {
			score.text = GameManager.score.ToString ();
			oldLevel = 0;
			DOTween.Kill (7);
			level.text = string.Empty;
			DOTween.Kill (1);
			DOTween.Kill (2);
			DOTween.Kill (3);
			DOTween.Kill (4);
			if (GameManager.speedUpEnabled) {
				clock.color = topBest;
				speedupPrevState = true;
			} else {
				clock.color = topNormal;
				speedupPrevState = false;
			}
		} else if (status == GameManager.Status.EndGUI) {
			
			clockTween.Kill ();
			// For Russian and a two-entry rank number, the entries are separated by spaces; for
			// example entries 1 and 2 give "1 2" followed by the label. Japanese joins number and
			// label with no space.
			if (LeanLocalization.CurrentLanguage == "Russian" && GameManager.rankNo.Length == 2) {
				Rank.text = string.Format ("{0} {1} {2}", GameManager.rankNo [0], GameManager.rankNo [1], LeanLocalization.GetTranslationText (GameManager.rankLabel));
			} else if (LeanLocalization.CurrentLanguage == "Japanese") {
				Rank.text = string.Format ("{0}{1}", GameManager.rankNo, LeanLocalization.GetTranslationText (GameManager.rankLabel));
			} else {
				Rank.text = string.Format ("{0} {1}", GameManager.rankNo, LeanLocalization.GetTranslationText (GameManager.rankLabel));
			}

			stampSequence = DOTween.Sequence ();
			stampSequence.Append (Stamp.DOAnchorPos (stampPositionTarget, 0.2f).SetEase (Ease.Linear));
			stampSequence.Join (Stamp.DOScale (1, 0.2f).SetEase (Ease.Linear));
			stampSequence.Join (DOVirtual.DelayedCall (0.1f, delegate() {
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("rank_stamp");
			}, true));
			stampSequence.SetDelay (1.5f).OnComplete (() => {
				Shake.Instance.Shaker (true, 0, 0, 0, 0, 1, false);
			}).OnKill (() => {
				stampSequence = null;
			});
			
			scoreSequence = DOTween.Sequence ();
			scoreSequence.Append (score.rectTransform.DOScale (1f, 0.5f));
			scoreSequence.Join (score.rectTransform.DOAnchorPos (scorePositionTarget, 0.5f));
			scoreSequence.Join (HighScore.rectTransform.DOAnchorPos (hscorePositionTarget, 1f).SetEase (Ease.OutBounce).SetDelay (0.5f));
			scoreSequence.SetDelay (0.5f);
			HighScore.rectTransform.localScale = Vector3.one;
			photoFrame.localEulerAngles = photoRotationReset;

			// cloudHighScore is compared against the value captured at Init; updating oldHighScore
			// keeps a second EndGUI in the same round from showing NEW TOP again.
			if (cloudHighScore > oldHighScore) {
				oldHighScore = cloudHighScore;
				HighScore.color = topBest;
				HighScore.text = "NEW TOP";
				bestShake = HighScore.rectTransform.DOShakeScale (5, 0.1f, 5, 20, false).SetLoops (-1).OnKill (() => {
					bestShake = null;
				});
				photoTween = photoFrame.DOLocalRotate (photoShakeAmount, 2f, RotateMode.Fast).SetEase (alert).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetDelay (0.5f).OnKill (() => {
					photoTween = null;
				});
			} else {
				HighScore.color = topNormal;
				HighScore.text = string.Format ("TOP {0}", cloudHighScore);
				photoTween = photoFrame.DOLocalRotate (photoShakeAmount, 1f, RotateMode.Fast).SetEase (Ease.InOutQuad).SetRelative (true).SetLoops (-1, LoopType.Yoyo).SetDelay (0.5f).OnKill (() => {
					photoTween = null;
				});
			}

		} else if (status == GameManager.Status.TogglePause) {
			// Only acts while a hit freeze (id 6) exists; if toggling left it playing, the game
			// runs at quarter speed until the delayed call restores the saved time scale.
			if ((DOTween.IsTweening (6))) {
				DOTween.TogglePause (6);
				if (DOTween.IsTweening (6, true)) {
					Time.timeScale = 0.25f;
				}
			}
		} else if (status == GameManager.Status.End) {
			clockTween.Kill ();
			if ((scoreSequence != null) && (scoreSequence.IsActive ())) {
				scoreSequence.Kill ();
			}
			if ((stampSequence != null) && (stampSequence.IsActive ())) {
				stampSequence.Kill ();
			}
			if ((photoTween != null) && (photoTween.IsActive ())) {
				photoTween.Kill ();
			}
			if ((bestShake != null) && (bestShake.IsActive ())) {
				bestShake.Kill ();			
			}
		}


	}

	/// <summary>
	/// Polls the score and wave only in game and not paused, so changes made while paused are shown
	/// on resume.
	/// </summary>
	void Update ()
	{
		if ((GameManager.inGame) && (!GameManager.isPaused)) {
			if (oldScore != GameManager.score) {
				// A jump of more than 2 in one frame counts as a combo; for example 10 to 14 is a
				// difference of 4 and shows the multiplier popup.
				if ((GameManager.score - oldScore) > 2) {
					Debug.Log ("2x multiplier!");//combo
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("combo", 1, null, 0.2f);
					multiplier.transform.localPosition = missReset;
					multiplier.DOFade (1, 0.2f).SetUpdate (true);
					multiplier.transform.DOLocalMoveY (50, 0.5f).SetUpdate (true);
					multiplier.DOFade (0, 0.2f).SetUpdate (true).SetDelay (0.8f);
				}
				oldScore = GameManager.score;
				score.text = GameManager.score.ToString ();
				if (GameManager.score > 0) {
					score.transform.DOPunchScale (scorePunch, 0.5f).SetUpdate (true).OnComplete (() => {
						score.transform.localScale = scoreScaleReset;
					});
					if (GameController.haptic) {
						TapticManager.Impact (ImpactFeedback.Light);
						AndroidManager.HapticFeedback ();
					}
				}
				// A charge is granted only when the new score lands exactly on a multiple of
				// specialAttackGrantScore; with 100, reaching 300 grants one if charges are below
				// the maximum, while a jump from 98 to 102 grants none.
				if ((GameManager.score > 0) && (GameManager.score % specialAttackGrantScore == 0) && (PlayerController.SAC < PlayerController.MaxSAC)) {
					PlayerController.SAC++;

					energy.value = PlayerController.SAC;
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("special_granted");
					newSA.transform.localPosition = newSAReset;
					newSA.DOFade (1, 0.2f).SetUpdate (true);
					newSA.transform.DOLocalMoveY (30, 0.5f).SetUpdate (true);
					newSA.DOFade (0, 0.2f).SetUpdate (true).SetDelay (0.8f);
				}
			}
			// The label is typed out over 2 seconds under id 7, which Start kills so a half-typed
			// label does not carry over.
			if (oldLevel != EnemyManager.wave) {
				oldLevel = EnemyManager.wave;
				level.text = string.Empty;
				level.DOText (string.Format ("{0} {1}", LeanLocalization.GetTranslationText ("Level"), EnemyManager.wave), 2f).SetId (7);
			}
		}
	}

	/// <summary>
	/// Each of scenes 0 to 2 has its own stored high score; any other scene reads as 0.
	/// </summary>
	private int cloudHighScore {
		get {
			switch (GameManager.currentScene) {
			case 0:
				return CloudVariables.highScore0;
			case 1:
				return CloudVariables.highScore1;
			case 2:
				return CloudVariables.highScore2;
			default:
				return 0;
			}
		}
	}
}
