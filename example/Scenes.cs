/*
 * Builds every scene's objects in code and wires the components together by assigning their fields
 * directly. Register pairs each build index with its builder and sets which physics layers ignore
 * each other. Small helpers create named GameObjects under a parent, so names are also lookup
 * keys, as Bootstrap's search for OpenGDPRDialog and the click command show. Bootstrap links
 * SceneLoader, GameManager, GameController, AdManager, HUD and SocialShare to their UI and to each
 * other. Level builds one pool per enemy kind, whose prefab comes from Agent, and then the ground,
 * the player and the parallax layers.
 */
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Lean.Localization;
using Lean.Pool;
using PowerTools;
using SpriteLighting;
using InControl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part of the game: the five build scenes made in code, filled the way Unity's
/// serializer fills them. 0 is the bootstrap (camera, managers and all UI), 1 the home scenery,
/// 2 to 4 one level each.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Physics layer numbers, used both for GameObject.layer and for the collision matrix set in
	/// Register. Attack is the layer of the agents' strike boxes.
	/// </summary>
	public const int Player = 8, Enemy = 9, Dead = 10, Attack = 11;
	/// <summary>
	/// One localization phrase per level, in the order of build indices 2 to 4. Bootstrap hands
	/// this same array to both SocialShare and SceneLoader.
	/// </summary>
	public static readonly string[] Phrases = { "SamuraiLevel", "ZombieLevel", "HeroLevel" };

	/// <summary>Registers the scenes and the project's physics layers with a fresh engine.</summary>
	public static void Register ()
	{
		Engine.RegisterScene (0, Bootstrap);
		Engine.RegisterScene (1, Home);
		for (int i = 0; i < 3; i++) {
			// The copy is required because a for loop's variable is shared by every lambda that
			// captures it. Without it, each scene would build Level(3) once the loop ends, which
			// is out of range for the kinds array.
			int level = i;
			Engine.RegisterScene (i + 2, () => Level (level));
		}
		// Strike boxes only touch the player; bodies only fall on the ground.
		foreach (int layer in new[] { 0, Enemy, Dead, Attack }) Physics2D.IgnoreLayerCollision (Attack, layer);
		// Ignoring is symmetric, so among layers 0 and 8 to 11 only these pairs still collide:
		// Player with layer 0, Player and Attack; Enemy with layer 0 only; Dead with layer 0 only.
		// Agents therefore pass through the player and through each other.
		foreach (var pair in new[] { (Player, Enemy), (Player, Dead), (Enemy, Enemy), (Enemy, Dead), (Dead, Dead) }) Physics2D.IgnoreLayerCollision (pair.Item1, pair.Item2);
	}

	/// <summary>
	/// A null parent leaves the object at the root. Passing active false lets a caller add
	/// components before the object is activated, as Home does with Birds and Agent does with its
	/// prefab.
	/// </summary>
	static GameObject Make (string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject (name);
		go.transform.SetParent (parent);
		go.SetActive (active);
		return go;
	}

	/// <summary>
	/// Each call makes a new GameObject of that name, so a component never shares an object with an
	/// earlier one.
	/// </summary>
	static T Add<T> (string name, Transform parent) where T : Component => Make (name, parent).AddComponent<T> ();

	/// <summary>
	/// A group made at alpha 0 also stops being interactable and stops blocking raycasts, so it
	/// takes no input until code changes those flags.
	/// </summary>
	static CanvasGroup Group (string name, Transform parent, float alpha = 1f)
	{
		var group = Add<CanvasGroup> (name, parent);
		group.alpha = alpha;
		group.interactable = group.blocksRaycasts = alpha > 0f;
		return group;
	}

	/// <summary>
	/// Unlike Group, a panel stays interactable and blocks raycasts even though its alpha is 0.
	/// Callers show and hide it through the DOTweenAnimation it returns.
	/// </summary>
	static DOTweenAnimation Panel (string name, Transform parent)
	{
		var group = Group (name, parent, 0f);
		group.interactable = group.blocksRaycasts = true;
		return group.gameObject.AddComponent<DOTweenAnimation> ();
	}

	/// <summary>
	/// A label with empty text is skipped by the screen command until some code fills it in.
	/// </summary>
	static Text Label (string name, Transform parent, string text = "")
	{
		var label = Add<Text> (name, parent);
		label.text = text;
		return label;
	}

	/// <summary>A button with a label, its click sounds and the label that follows the press.</summary>
	static Button Btn (string name, Transform parent, UnityAction onClick = null)
	{
		// The child label is named after the button plus "Label" and shows the button's own name
		// as its text, so the screen command lists each button under that name.
		var button = Add<Button> (name, parent);
		Label (name + "Label", button.transform, name);
		var click = button.gameObject.AddComponent<ButtonClick> ();
		click.SFXName = "UI_Click_Down";
		click.SFXUp = "UI_Click_Up";
		button.gameObject.AddComponent<ButtonFollow> ();
		if (onClick != null) button.onClick.AddListener (onClick);
		return button;
	}

	/// <summary>
	/// The added Image becomes the toggle's target graphic. Passing interactable false makes a
	/// toggle the player cannot change, as Bootstrap does for Haptic and Vibrate.
	/// </summary>
	static Toggle Check (string name, Transform parent, bool interactable = true)
	{
		var toggle = Add<Toggle> (name, parent);
		toggle.interactable = interactable;
		toggle.image = toggle.gameObject.AddComponent<Image> ();
		return toggle;
	}

	/// <summary>A dialog of the home menu with a button that opens it and one that closes it.</summary>
	static Button Dialog (string name, Transform parent, out RectTransform panel)
	{
		// The open button goes under the parent, beside the dialog, so it can be reached while the
		// dialog is hidden. The close button goes inside the dialog.
		var dialog = Panel (name, parent);
		var group = dialog.GetComponent<CanvasGroup> ();
		panel = (RectTransform)dialog.transform;
		// Opening turns input on before restarting the tween from its start. Closing turns input
		// off first and then plays the tween backwards, so the dialog stops taking clicks as soon
		// as it begins to close.
		Btn ("Open" + name, parent, () => { group.interactable = group.blocksRaycasts = true; dialog.DORestart (); });
		return Btn (name + "Close", dialog.transform, () => { group.interactable = group.blocksRaycasts = false; dialog.DOPlayBackwards (); });
	}

	/// <summary>
	/// Finds the field by name, public or not, on the target's runtime type. If no such field
	/// exists, GetField returns null and the SetValue call throws NullReferenceException.
	/// </summary>
	static void Set (object target, string field, object value)
	{
		target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue (target, value);
	}

	/// <summary>
	/// The build order matters wherever a later lookup needs an earlier object; for example,
	/// GDPRMain is found by name only after Dialog has made the OpenGDPRDialog button.
	/// </summary>
	static void Bootstrap ()
	{
		var camera = Make ("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		var shake = camera.AddComponent<Shake> ();
		Make ("EventSystem").AddComponent<EventSystem> ();
		Make ("LeanLocalization").AddComponent<LeanLocalization> ();
		var replay = Make ("Replay").AddComponent<Replay> ();

		var sl = Make ("SceneLoader").AddComponent<SceneLoader> ();
		var gm = Make ("GameManager").AddComponent<GameManager> ();
		var ads = Make ("AdManager").AddComponent<AdManager> ();
		var gc = Make ("GameController").AddComponent<GameController> ();
		var hud = Make ("HUD").AddComponent<HUD> ();
		var social = Make ("SocialShare").AddComponent<SocialShare> ();
		var touch = Make ("InterfaceFor3DTouch").AddComponent<InterfaceFor3DTouch> ();
		touch.SL = sl;
		touch.SS = social;

		var canvas = Make ("Canvas").transform;
		// Home menu.
		var mainUI = Group ("MainUI", canvas, 0f);
		var home = mainUI.transform;
		// SceneLoader and GameController share this one MainUI group, which starts hidden at alpha
		// 0.
		sl.mainUI = gc.mainUI = mainUI;
		sl.mainMenu = Panel ("MainMenu", home);
		sl.PlayText = Panel ("PlayText", home);
		sl.CG = Group ("HomeBackground", home, 0f);
		sl.title = Label ("Title", home).gameObject.AddComponent<LeanLocalizedText> ();
		sl.scoreText = Label ("ScoreText", home);
		sl.unlockInfo = Group ("UnlockInfo", home, 0f);
		sl.unlockInfoText = Label ("UnlockInfoText", sl.unlockInfo.transform);
		// Each of the three play buttons also gets a CanvasGroup, and the array holds those
		// groups. Only index 0, Play, gets a click listener here, which calls PlayScene.
		sl.playButtons = new[] { "Play", "UnlockZombie", "UnlockHero" }.Select (n => Btn (n, home).gameObject.AddComponent<CanvasGroup> ()).ToArray ();
		sl.playButtons [0].GetComponent<Button> ().onClick.AddListener (sl.PlayScene);
		sl.musicValue = Add<Slider> ("MusicVolume", home);
		sl.musicValue.value = 1f;
		gc.version = Label ("Version", home);
		gc.rateButton = Btn ("Rate", home, gc.Review).gameObject;
		gc.supportButton = Btn ("Support", home, gc.Support).gameObject;
		Btn ("Privacy", home, gc.PrivacyPolicy);
		gc.restoreButton = (RectTransform)Btn ("Restore", home).transform;
		gc.languageButton = (RectTransform)Btn ("Language", home).transform;
		ads.noAdsButton = Btn ("NoAds", home).gameObject.AddComponent<CanvasGroup> ();
		ads.tipButton = Btn ("Tip", home, ads.AcceptTIP).gameObject;
		ads.tipButton.SetActive (false);
		ads.OptStatus = Label ("OptStatus", home);
		ads.AdID = Label ("AdID", home);
		// Only the settings panel is kept, because the toggles and the area slider are placed
		// inside it. The other dialogs' panels are discarded through unused.
		RectTransform settings, unused;
		gc.infoClose = Dialog ("InfoDialog", home, out unused);
		gc.langClose = Dialog ("LanguageDialog", home, out unused);
		gc.setClose = Dialog ("SettingsDialog", home, out settings);
		gc.repClose = Dialog ("ReportDialog", home, out unused);
		gc.GDPRClose = Dialog ("GDPRDialog", home, out unused);
		// First throws if no object of this name exists, so this line must stay after the Dialog
		// calls.
		gc.GDPRMain = Engine.Objects.First (o => o.name == "OpenGDPRDialog");
		gc.Blood = Check ("Blood", settings);
		gc.Haptic = Check ("Haptic", settings, false);
		gc.Vibrate = Check ("Vibrate", settings, false);
		gc.iCade = Check ("iCade", settings);
		gc.swipeToggle = Check ("Swipe", settings);
		gc.tapToggle = Check ("Tap", settings);
		shake.normal = Check ("ShakeNormal", settings);
		shake.medium = Check ("ShakeMedium", settings);
		shake.off = Check ("ShakeOff", settings);
		shake.Settings = settings;
		Set (gc, "highFPS", true);

		// Loading.
		sl.fadeMask = Add<Image> ("FadeMask", canvas);
		// The fade mask starts fully opaque black.
		sl.fadeMask.color = new Color (0, 0, 0, 1);
		sl.loadingIndicator = Add<Slider> ("Loading", canvas);

		// Game UI.
		var gameUI = Group ("GameUI", canvas, 0f);
		var game = gameUI.transform;
		shake.UI = (RectTransform)game;
		sl.gameUI = gameUI;
		gm.inGameUI = Group ("InGameUI", game);
		var inGame = gm.inGameUI.transform;
		gm.startInfo = Group ("StartInfo", game);
		// The start button first stops StartInfo from taking input. It then fades the group over
		// 0.25 s on unscaled time, because of SetUpdate(true), so the fade still runs when the
		// time scale is 0. GameManager.startGame runs only once the fade completes.
		sl.startButton = Btn ("StartButton", gm.startInfo.transform, () => {
			gm.startInfo.interactable = false;
			gm.startInfo.DOFade (0f, 0.25f).SetUpdate (true).OnComplete (gm.startGame);
		});
		// The tap, swipe, TV and controller hint objects all start inactive.
		gc.tapInfo = Make ("TapInfo", game, false);
		gc.swipeInfo = Make ("SwipeInfo", game, false);
		gc.tapInfoTV = Make ("TapInfoTV", game, false);
		gc.swipeInfoTV = Make ("SwipeInfoTV", game, false);
		gm.mfiInfo = Make ("ControllerInfo", game, false);
		gc.pauseButton = Btn ("PauseButton", inGame, () => gm.pauseGame ()).gameObject;
		gm.PauseTimer = Label ("PauseTimer", game);
		gm.PauseTimer.enabled = false;
		gm.pauseMenu = Panel ("PauseMenu", game);
		Btn ("Resume", gm.pauseMenu.transform, () => gm.pauseGame ());
		Btn ("Restart", gm.pauseMenu.transform, gm.Restart);
		Btn ("Home", gm.pauseMenu.transform, gm.endScene);
		gm.GameEndMenu = Panel ("GameEndMenu", game);
		Btn ("PlayAgain", gm.GameEndMenu.transform, gm.Restart);
		Btn ("HomeEnd", gm.GameEndMenu.transform, gm.endScene);
		gc.photoButton = Btn ("Share", gm.GameEndMenu.transform, social.ShareScreenShot).gameObject;
		gm.ContinueMenu = Panel ("ContinueMenu", game);
		Btn ("Continue", gm.ContinueMenu.transform, gm.AcceptContinue);
		gm.indicator = Add<Slider> ("ContinueIndicator", gm.ContinueMenu.transform);
		// The continue indicator slider runs from its default minimum of 0 up to 10.
		gm.indicator.maxValue = 10f;
		gm.CloseButton = Btn ("ContinueClose", gm.ContinueMenu.transform, gm.NoContinue).gameObject.AddComponent<CanvasGroup> ();
		gm.resumeMenu = Panel ("ResumeMenu", game);
		Btn ("ResumeContinue", gm.resumeMenu.transform, () => gm.pauseGame ());
		gm.GameOverMenu = Panel ("GameOverMenu", game);
		ads.SpeedUpMenu = Panel ("SpeedUpMenu", game);
		ads.SpeedUpText = Label ("SpeedUpText", ads.SpeedUpMenu.transform);
		// Both speed-up buttons hide the menu by playing its tween backwards before reporting the
		// choice to AdManager.
		Btn ("SpeedUpAccept", ads.SpeedUpMenu.transform, () => { ads.SpeedUpMenu.DOPlayBackwards (); ads.AcceptSpeedUp (); });
		Btn ("SpeedUpDecline", ads.SpeedUpMenu.transform, () => { ads.SpeedUpMenu.DOPlayBackwards (); ads.NoSpeedUp (); });
		// ExtraMenu hangs directly off the canvas rather than GameUI, so GameUI's alpha does not
		// hide it from the screen command, which checks every parent CanvasGroup.
		ads.ExtraMenu = Panel ("ExtraMenu", canvas);
		ads.Energy = Add<Image> ("ExtraEnergy", ads.ExtraMenu.transform);
		ads.Health = Add<Image> ("ExtraHealth", ads.ExtraMenu.transform);
		ads.Info = Label ("ExtraInfo", ads.ExtraMenu.transform);
		Btn ("ExtraClose", ads.ExtraMenu.transform, ads.ExtraMenu.DOPlayBackwards);
		ads.SL = sl;
		ads.GM = gm;

		// Touch controls: a side button each way and the special attack between them.
		var controls = Make ("TouchControls", inGame).transform;
		// The tap area's slider is placed in the settings dialog, while its three buttons sit with
		// the in-game touch controls.
		var tapArea = Make ("TapArea", controls).AddComponent<TapArea> ();
		tapArea.cLeft = Add<TouchButtonControl> ("ButtonLeft", controls);
		tapArea.cRight = Add<TouchButtonControl> ("ButtonRight", controls);
		tapArea.specialAttack = Add<TouchButtonControl> ("ButtonSpecial", controls);
		tapArea.slider = Add<Slider> ("AreaSlider", settings);
		gc.buttonControls = new[] { tapArea.cLeft.gameObject, tapArea.cRight.gameObject, tapArea.specialAttack.gameObject };
		gc.swipeControls = new[] { Make ("SwipeArea", controls) };

		// HUD.
		hud.score = Label ("Score", inGame);
		hud.HighScore = Label ("HighScore", game);
		hud.topScore = Label ("TopScore", inGame);
		hud.level = Label ("LevelText", inGame);
		hud.health = Add<Slider> ("Health", inGame);
		hud.healthShadow = Add<Slider> ("HealthShadow", inGame);
		hud.energy = Add<Slider> ("Energy", inGame);
		hud.energyShadow = Add<Slider> ("EnergyShadow", inGame);
		hud.energyImg = hud.energy.gameObject.AddComponent<Image> ();
		hud.clockCanvas = Group ("ClockContainer", inGame);
		hud.clockContainer = (RectTransform)hud.clockCanvas.transform;
		hud.clock = Add<Image> ("Clock", hud.clockContainer);
		hud.miss = Group ("Miss", inGame, 0f);
		hud.multiplier = Group ("Multiplier", inGame, 0f);
		hud.newSA = Group ("NewSpecial", inGame, 0f);
		hud.hitFX = Add<Image> ("HitFX", game);
		hud.hitFX.enabled = false;
		hud.photoFrame = (RectTransform)Make ("PhotoFrame", gm.GameOverMenu.transform).transform;
		hud.Stamp = (RectTransform)Make ("Stamp", hud.photoFrame).transform;
		hud.Stamp.localScale = new Vector3 (4, 4, 4);
		hud.Stamp.anchoredPosition = new Vector2 (-150, 150);
		hud.Rank = Label ("Rank", hud.Stamp);
		// The alert curve rises from 0 at time 0 to 1 at 0.5 and falls back to 0 at 1.
		hud.alert = new AnimationCurve (new Keyframe (0, 0), new Keyframe (0.5f, 1), new Keyframe (1, 0));
		hud.topNormal = Color.white;
		hud.topBest = new Color (1f, 0.8f, 0.1f);
		hud.hitColor = new Color (1f, 0f, 0f, 0.5f);

		// Share card, rendered by its own camera.
		var card = Make ("ShareCard", canvas).transform;
		social.attachedCam = Add<Camera> ("ShareCamera", card);
		// The share camera renders into a 600 by 315 texture with a 24-bit depth buffer, and its
		// object starts inactive.
		social.attachedCam.targetTexture = new RenderTexture (600, 315, 24);
		social.attachedCam.gameObject.SetActive (false);
		social.Score = Label ("ShareScore", card);
		social.Rank = Label ("ShareRank", card);
		social.appstoreBadge = Add<Image> ("AppStoreBadge", card);
		social.googleplayBadge = Add<Image> ("GooglePlayBadge", card);
		social.phrase = Phrases;

		// These cross links come last because both of their ends exist only at this point.
		sl.GM = gm;
		sl.phrase = Phrases;
		sl.stingers = new[] { "Stinger_Samurai", "Stinger_Zombie", "Stinger_Hero" };
		sl.UnlockScore = new[] { 100, 500, 1000 };
		gm.SL = sl;
		gm.social = social;
		gm.Replay = replay;
		gm.sceneNames = new[] { "Samurai", "Zombie", "Hero" };
	}

	/// <summary>
	/// Two spotlights are placed at (-3, 3) and (3, 3). Birds is built inactive so that its
	/// particle system, its disabled renderer and its Birds component are all present before it is
	/// activated.
	/// </summary>
	static void Home ()
	{
		foreach (var x in new[] { -3f, 3f }) Make ("Spotlight", null).AddComponent<Spotlights> ().transform.localPosition = new Vector3 (x, 3f);
		var birds = Make ("Birds", null, false);
		birds.AddComponent<ParticleSystem> ();
		birds.AddComponent<ParticleSystemRenderer> ().enabled = false;
		birds.AddComponent<Birds> ();
		birds.SetActive (true);
	}

	static AnimationClip Clip (string name, float length, bool loop = false, params string[] events)
	{
		var clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
		foreach (var e in events) clip.AddEvent (new AnimationEvent { functionName = e.Split ('@') [0], time = float.Parse (e.Split ('@') [1], System.Globalization.CultureInfo.InvariantCulture) });
		return clip;
	}

	/// <summary>An agent prefab: it runs in, strikes with its "Attack" box, dies, falls and gets up.</summary>
	static GameObject Agent (string name, Transform parent, bool jumper)
	{
		// The prefab stays inactive, and its agents start on layer Enemy.
		var go = Make (name, parent, false);
		go.layer = Enemy;
		go.AddComponent<SpriteRenderer> ();
		go.AddComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Kinematic;
		var body = go.AddComponent<BoxCollider2D> ();
		// The body box is 0.4 wide and 1.2 high with its centre 0.6 up, so it spans from the pivot
		// up to 1.2.
		body.m_Size = new Vector2 (0.4f, 1.2f);
		body.offset = new Vector2 (0f, 0.6f);
		go.AddComponent<SpriteAnim> ();
		var health = go.AddComponent<EnemyHealth> ();
		health.enemyLayer = Enemy;
		health.deadLayer = Dead;
		var agent = go.AddComponent<AgentController> ();
		var attack = Clip (name + "_attack", 0.5f);
		// The curve switches the child named Attack on between 0.2 s and 0.25 s, keeps it on until
		// 0.35 s and turns it off by 0.4 s. The strike box is therefore live for roughly 0.1 to
		// 0.2 s of the 0.5 s clip.
		attack.SetCurve ("Attack", typeof (GameObject), "m_IsActive", new AnimationCurve (new Keyframe (0.2f, 0f), new Keyframe (0.25f, 1f), new Keyframe (0.35f, 1f), new Keyframe (0.4f, 0f)));
		agent.m_run = Clip (name + "_run", 0.8f, true, "FootStep@0.2", "FootStep@0.6");
		agent.m_idle = Clip (name + "_idle", 1f, true);
		// Only jumpers get a jump clip, which calls AgentTalk at its start; for every other agent,
		// m_jump is null.
		agent.m_jump = jumper ? Clip (name + "_jump", 0.6f, false, "AgentTalk@0") : null;
		agent.m_attack = new[] { attack };
		agent.m_hit = new[] { Clip (name + "_hit", 0.25f) };
		agent.m_dead = new[] { Clip (name + "_dead", 0.3f) };
		agent.m_lean = Clip (name + "_lean", 0.5f);
		agent.m_getup = Clip (name + "_getup", 0.6f);
		((TransformEvent)typeof (EnemyHealth).GetField ("m_OnDied", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (health)).AddPersistentListener (agent, "Dead");
		var poolable = go.AddComponent<LeanPoolable> ();
		// On every spawn, the two listeners are added in this order: ResetAnim first, then
		// Activate.
		poolable.OnSpawn.AddPersistentListener (agent, "ResetAnim");
		poolable.OnSpawn.AddPersistentListener (agent, "Activate");
		// The strike box starts inactive, and only the attack clip's curve turns it on.
		var hitbox = Make ("Attack", go.transform, false);
		hitbox.layer = Attack;
		var box = hitbox.AddComponent<BoxCollider2D> ();
		// It is a trigger on layer Attack, which by Register's matrix meets only Player among
		// layers 0 and 8 to 11. Its centre sits 0.25 ahead of the body's centre.
		box.isTrigger = true;
		box.m_Size = new Vector2 (0.3f, 0.6f);
		box.offset = new Vector2 (0.25f, 0.6f);
		hitbox.AddComponent<EnemyAttack> ();
		Make ("Shadow", go.transform).AddComponent<SpriteMimic> ();
		return go;
	}

	/// <summary>
	/// The level index must be 0, 1 or 2, because it picks an entry from the kinds array, and any
	/// other value throws.
	/// </summary>
	static void Level (int level)
	{
		var kinds = new[] { new[] { "Samurai", "Ninja" }, new[] { "Zombie", "Crawler", "Leaper" }, new[] { "Thug" } } [level];
		var manager = Make ("EnemyManager").AddComponent<EnemyManager> ();
		manager.parentObject = Make ("Agents").transform;
		manager.enemyPool = kinds.Select ((kind, i) => {
			// Each kind gets its own pool named Pool plus the kind, and enemyPool keeps these
			// pools in the order of kinds.
			var pool = Make ("Pool" + kind).AddComponent<LeanGameObjectPool> ();
			// The last kind of the first two levels jumps.
			pool.Prefab = Agent (kind, pool.transform, level < 2 && i == kinds.Length - 1);
			return pool;
		}).ToArray ();
		// Only level 1, whose kinds are Zombie, Crawler and Leaper, gets a RainController.
		if (level == 1) manager.RC = Make ("Rain").AddComponent<RainController> ();
		var blood = Make ("BloodPool").AddComponent<LeanGameObjectPool> ();
		// The blood prefab is built inactive under its own pool.
		blood.Prefab = Make ("Blood", blood.transform, false);
		blood.Prefab.AddComponent<SpriteRenderer> ();

		var ground = Make ("Ground").AddComponent<BoxCollider2D> ();
		ground.m_Size = new Vector2 (20f, 1f);
		// The ground box centred at y -1.45 with height 1 spans -1.95 to -0.95. The player's box,
		// offset 0.6 with height 1.2 from y -0.85, spans -0.85 to 0.35, which leaves a gap of 0.1
		// above the ground.
		ground.transform.localPosition = new Vector3 (0f, -1.45f);
		var player = Make ("Player");
		player.layer = Player;
		// The player stands at x = 0, and its layer Player is the only one the strike boxes can
		// touch.
		player.transform.localPosition = new Vector3 (0f, -0.85f);
		player.AddComponent<PlayerController> ();
		player.AddComponent<PlayerHealth> ();
		var box = player.AddComponent<BoxCollider2D> ();
		box.m_Size = new Vector2 (0.4f, 1.2f);
		box.offset = new Vector2 (0f, 0.6f);

		// The four layers of sky, buildings, mountains and front are empty objects under the
		// JumpParallax that moves them.
		var parallax = Make ("Parallax").AddComponent<JumpParallax> ();
		parallax.LayerSky = Make ("Sky", parallax.transform).transform;
		parallax.LayerBuildings = Make ("Buildings", parallax.transform).transform;
		parallax.LayerMountains = Make ("Mountains", parallax.transform).transform;
		parallax.LayerFront = Make ("Front", parallax.transform).transform;
	}
}
