/*
 * Tests that drive a live round through the Fresh helpers, which feed scripted commands such as
 * wait, press, click and call to the game and return its text output. Each test asserts on static
 * game state, on UI components looked up by name and on that output. The static helpers locate the
 * EnemyManager, list enemies still alive, spawn an agent from the first pool at a fixed ground
 * height, and call private instance methods by reflection. Several tests rely on the order of
 * waits, because timers such as cooldowns and body recovery only advance while Run is waiting.
 */
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : Fresh
{
	/// <summary>
	/// Looked up again on every use, so a test always gets the manager of the scene currently
	/// loaded.
	/// </summary>
	static EnemyManager Manager => Object.FindObjectOfType<EnemyManager> ();
	/// <summary>
	/// Counts only enemies with HP above zero, so bodies still lying on the ground do not count as
	/// alive.
	/// </summary>
	static EnemyHealth[] Living => Object.FindObjectsOfType<EnemyHealth> ().Where (e => e.HP > 0).ToArray ();
	/// <summary>
	/// Always uses pool 0, places the agent at y -0.848 and parents it under the manager's
	/// parentObject like a normal spawn.
	/// </summary>
	static GameObject Spawn (float x) => Manager.enemyPool [0].Spawn (new Vector3 (x, -0.848f), Quaternion.identity, Manager.parentObject);
	/// <summary>
	/// Only finds non-public instance methods and passes no arguments; if the name does not match,
	/// GetMethod returns null and the Invoke call throws.
	/// </summary>
	static void Invoke (object target, string method) => target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke (target, null);

	[Fact]
	public void WavesComeAgentsStrikeAndThePlayerScores ()
	{
		var output = Play (0) + Run ("wait 7");
		Assert.Contains ("enemyCount 10", output);
		// Runs up to 50 rounds of left and right strikes with a 0.2 s pause and stops early once
		// the round ends; the output keeps growing so the later Contains checks see every round.
		for (int i = 0; i < 50 && GameManager.inGame; i++) output += Run ("press Left", "press Right", "wait 0.2");
		// Health starts at 3 (see the restart test), so any value below it shows that an enemy
		// landed a hit.
		Assert.True (Find<Slider> ("Health").value < 3f);
		Assert.Contains ("SET TS", output);
		Assert.True (GameManager.score > 0);
		Assert.Equal (GameManager.score.ToString (), Find<Text> ("Score").text);
		Assert.Contains ("agent_bodyfall", output);
		Assert.Equal ("Level 1", Find<Text> ("LevelText").text);
		Assert.Equal (0, Engine.Errors);
	}

	[Fact]
	public void LevelUpRampsWavesRainAndMusic ()
	{
		Play (1);
		var manager = Manager;
		var rain = Object.FindObjectOfType<RainController> ();
		// Calls levelUP six times in a row and records the state after each call, so steps[3] is
		// the state after the fourth level-up.
		var steps = Enumerable.Range (0, 6).Select (_ => {
			Invoke (manager, "levelUP");
			return (EnemyManager.wave, EnemyManager.speedMult, rain.RainIntensity, MasterAudio.OnlyPlaylistController.CurrentClip);
		}).ToArray ();
		// Rain grows with each level and stays capped at 1 for the last two steps.
		Assert.Equal (new[] { 0.3f, 0.4f, 0.6f, 0.8f, 1f, 1f }, steps.Select (s => s.RainIntensity));
		Assert.Equal (0.21f, steps [3].speedMult, 3);
		// No playlist clip is current after the fourth level-up; the fifth switches to "Intense".
		Assert.Equal ((null, "Intense"), (steps [3].CurrentClip, steps [4].CurrentClip));
		// spawnWait is private, so it is read by reflection after all six level-ups.
		Assert.Equal (0.35f, (float)typeof (EnemyManager).GetField ("spawnWait", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (manager), 3);
	}

	[Fact]
	public void EachLevelPicksItsPoolsByWave ()
	{
		Play (1);
		GameManager.inGame = false;
		var manager = Manager;
		int[] Spawns (int wave)
		{
			// Returns every pool's objects first, so the counts for each wave start from zero.
			LeanPool.DespawnAll ();
			EnemyManager.wave = wave;
			for (int i = 0; i < 30; i++) Invoke (manager, "CreateEnemy");
			return manager.enemyPool.Select (p => p.Spawned).ToArray ();
		}
		// Wave 1 draws all 30 spawns from the first pool, wave 2 never uses the third pool, and
		// wave 3 uses all three.
		Assert.Equal (new[] { 30, 0, 0 }, Spawns (1));
		Assert.Equal (0, Spawns (2) [2]);
		Assert.All (Spawns (3), n => Assert.True (n > 0));
	}

	[Fact]
	public void AKilledAgentFliesLandsAndGetsUpAgain ()
	{
		Level (2);
		var agent = Spawn (2f).GetComponent<EnemyHealth> ();
		// Gives the spawned agent a short time to run before it is hit.
		Run ("wait 0.1");
		agent.TakeDamage (1);
		// A killed agent turns into a dynamic body on the Dead layer, so it falls and no longer
		// counts as an enemy.
		Assert.Equal (RigidbodyType2D.Dynamic, agent.GetComponent<Rigidbody2D> ().bodyType);
		Assert.Equal (Scenes.Dead, agent.gameObject.layer);
		Assert.Contains ("agent_bodyfall", Run ("wait 1.5"));
		Assert.True (agent.transform.position.y < -0.9f);
		var landed = agent.GetComponent<BoxCollider2D> ().offset;
		// After about 11 s the body has recovered: HP is 1 and it is back on the Enemy layer.
		Run ("wait 11");
		Assert.Equal ((1, Scenes.Enemy), (agent.HP, agent.gameObject.layer));
		agent.TakeDamage (1);
		Run ("wait 1.5");
		// The second fall must land with the same collider offset as the first.
		Assert.Equal (landed, agent.GetComponent<BoxCollider2D> ().offset);
	}

	[Fact]
	public void SpecialAttackSpendsAChargeAndNeedsItsCooldown ()
	{
		Play (0);
		// Stops the wave coroutines so the two agents spawned next are the only enemies.
		Manager.StopAllCoroutines ();
		Spawn (-2f);
		Spawn (2f);
		Run ("wait 0.1", "press Special");
		// One charge has been spent, the attack is running and a new one is blocked until the
		// cooldown ends.
		Assert.Equal ((2, true, false), (PlayerController.SAC, PlayerController.inSpecialAttack, PlayerController.allowSpecialAttack));
		Assert.Empty (Living);
		Assert.True (CloudOnce.CloudVariables.SAEverUsed);
		// A score of 100 is reached during the next wait, which grants a charge and logs
		// special_granted.
		GameManager.score = 100;
		Assert.Contains ("special_granted", Run ("wait 1", "press Special"));
		Assert.Equal (3, PlayerController.SAC);
		Run ("wait 2.1");
		Assert.False (PlayerController.inSpecialAttack);
		Assert.True (Find<Image> ("Clock").fillAmount < 0.05f);
		// The cooldown ends between the 9.5 s and 0.6 s waits, and the clock image then refills to
		// 1.
		Run ("wait 9.5");
		Assert.False (PlayerController.allowSpecialAttack);
		Run ("wait 0.6");
		Assert.True (PlayerController.allowSpecialAttack);
		Assert.Equal (1f, Find<Image> ("Clock").fillAmount);
		// With speedUpEnabled, about 8.1 s of waiting is enough for the next special to be allowed
		// again.
		GameManager.speedUpEnabled = true;
		Run ("press Special", "wait 3.1", "wait 5");
		Assert.True (PlayerController.allowSpecialAttack);
		// With no charges left, a press spends nothing and leaves the special still allowed.
		PlayerController.SAC = 0;
		Run ("press Special");
		Assert.Equal (0, PlayerController.SAC);
		Assert.True (PlayerController.allowSpecialAttack);
	}

	[Fact]
	public void AStrikeWithNobodyInReachShowsTheMissASecondHitStopEndsAndAHitAtZeroIsIgnored ()
	{
		Play (0);
		Run ("press Left", "wait 0.1");
		// A strike with no enemy in reach fades in the Miss label.
		Assert.True (Find<CanvasGroup> ("Miss").alpha > 0f);
		// Two hits 0.1 s apart; after 0.5 s time must run at normal speed again.
		PlayerHealth.Instance.TakeDamage (1);
		Run ("wait 0.1");
		PlayerHealth.Instance.TakeDamage (1);
		Run ("wait 0.5");
		Assert.Equal (1f, Time.timeScale);
		int updates = 0;
		PlayerHealth.OnHealthUpdate += (hp, init) => updates++;
		// After two earlier hits from 3, the first of these hits drops health to zero and ends the
		// round, and the second raises no further health update.
		for (int i = 0; i < 2; i++) PlayerHealth.Instance.TakeDamage (1);
		Assert.Equal (1, updates);
		Assert.False (GameManager.inGame);
	}

	[Fact]
	public void PauseFromEverySourceAndResumeOnRealTime ()
	{
		Play (0);
		// Every pause source must stop time, halve playlist volume and pause the SFX bus; calling
		// pauseGame again resumes only after a delay of more than 1.9 s. That delay runs while
		// timeScale is 0, so it must count real time.
		void Paused (string how, params string[] commands)
		{
			Run (commands);
			Assert.True (GameManager.isPaused, how);
			Assert.Equal (0f, Time.timeScale);
			Assert.Equal (0.5f, MasterAudio.PlaylistMasterVolume);
			Assert.Contains ("SFX", MasterAudio.PausedBuses);
			Run ("call GameManager pauseGame", "wait 1.9");
			Assert.True (GameManager.isPaused, how);
			Run ("wait 0.2");
			Assert.Equal ((false, 1f, 1f), (GameManager.isPaused, Time.timeScale, MasterAudio.PlaylistMasterVolume));
		}
		Paused ("button", "click PauseButton");
		Paused ("escape", "key Escape");
		Paused ("command", "attach", "press Command");
		Paused ("detach", "detach");
		Paused ("background", "background");
	}

	[Fact]
	public void RestartStartsAFreshRound ()
	{
		Play (0);
		// Waits long enough for waves to spawn, so the restart has enemies and a score to clear.
		Run ("wait 8");
		GameManager.score = 40;
		Run ("call GameManager Restart", "wait 0.2");
		Assert.Equal ((0, 0, true), (GameManager.score, EnemyManager.wave, GameManager.inGame));
		Assert.Equal (3f, Find<Slider> ("Health").value);
		Assert.All (Manager.enemyPool, p => Assert.Equal (0, p.Spawned));
	}

	[Fact]
	public void EndSceneEndsTheRoundAndGoesHome ()
	{
		Play (0);
		Run ("call GameManager endScene", "wait 2");
		Assert.False (GameManager.inGame);
		// After endScene the second loaded scene must be build index 1.
		Assert.Equal (1, UnityEngine.SceneManagement.SceneManager.GetSceneAt (1).buildIndex);
	}

	[Fact]
	public void JumpMovesTheLayersAndBloodGoesBackToItsPool ()
	{
		Level (2);
		// Mid-jump at 0.25 s both the camera and the sky layer are lowered, and by 0.55 s the
		// camera is back at 0.
		Run ("call JumpParallax Jump", "wait 0.25");
		Assert.True (Camera.main.transform.localPosition.y < -0.2f);
		Assert.True (Find<Transform> ("Sky").localPosition.y < -0.2f);
		Run ("wait 0.3");
		Assert.Equal (0f, Camera.main.transform.localPosition.y);
		var agent = Spawn (2f);
		Run ("wait 0.1");
		agent.GetComponent<EnemyHealth> ().TakeDamage (1);
		var blood = Find<LeanGameObjectPool> ("BloodPool");
		Assert.Equal (1, blood.Spawned);
		// The blood spawned by the kill must be back in its pool within 15.8 s.
		Run ("wait 15.8");
		Assert.Equal (0, blood.Spawned);
	}
}
