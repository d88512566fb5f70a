/*
 * Spawns pooled enemies in waves while a game runs. Start launches SpawnWaves directly or, when a
 * RainController is set, SpawnAgents first, which sends one enemy and ramps the rain before
 * handing over. Each wave calls levelUP, which derives the spawn gap, enemy count and shared
 * speedMult from wave, then advances wave, sets the rain and may switch music. Init and End stop
 * whichever coroutine SW holds.
 */
using System.Collections;
using UnityEngine;
using Lean.Pool;
using DarkTonic.MasterAudio;

public class EnemyManager : MonoBehaviour {

	/// <summary>
	/// Static so agents read it when they enter INIT. levelUP sets it and an Init resets it to 0.
	/// </summary>
	public static float speedMult = 1f;
	public Transform parentObject;
	float startPosition;
	public Vector2 startPositionRange = new Vector2 (3.75f, 3.25f);
	public float groundLevel = -0.848f;
	bool IntenseTriggered = false;
	public int IntenseMusicWave = 5;
	public LeanGameObjectPool[] enemyPool;
	Coroutine SW;
	/// <summary>
	/// Static and shared with CreateEnemy; levelUP increments it before a wave's enemies spawn.
	/// </summary>
	public static int wave;
	public int startWave;
	public RainController RC;
	public int startEnemyCount = 10;
	public Vector2 spawnWaitMinMax = new Vector2 (0.33f, 2f);
	public float speedMultiplier = 0.07f;
	public float spanWaitReducer = 0.33f;
	int enemyCount;
	public float startWait = 2f;
	public float waveWait = 2f;
	float spawnWait;
	int picker;
	void OnEnable ()
	{	GameManager.OnGameStatus += GameStatus;}
	void OnDisable ()
	{	GameManager.OnGameStatus -= GameStatus;}
	void GameStatus (GameManager.Status status)
	{
		// Init resets the whole run: the wave, speed, rain, every pooled object and the music.
		if (status == GameManager.Status.Init) 
		{
			wave = startWave;
			speedMult = 0f;
			if (RC != null) {RC.RainIntensity = 0f;}
			// Every LeanPool object is despawned, not just enemies.
			LeanPool.DespawnAll ();
			if (SW != null) {StopCoroutine (SW);}
			if (IntenseTriggered) {
				IntenseTriggered = false;
				MasterAudio.TriggerPlaylistClip ("Normal");
			}
		} else if (status == GameManager.Status.Start) {
			if (RC != null) {
				SW = StartCoroutine (SpawnAgents ());
			} else {
				SW = StartCoroutine (SpawnWaves ());
			}
		} else if (status == GameManager.Status.End) {
			if (SW != null) {StopCoroutine (SW);}
		}
	}
	IEnumerator SpawnAgents ()	
	{
		yield return new WaitForSeconds (startWait);
		CreateEnemy ();
		yield return new WaitForSeconds (3f);
		RC.RainIntensity = 0.1f;
		yield return new WaitForSeconds (3f);
		RC.RainIntensity = 0.2f;
		// SW now holds SpawnWaves, so a later Init or End stops the waves rather than the finished
		// intro.
		SW = StartCoroutine (SpawnWaves ());
	}

	IEnumerator SpawnWaves ()	
	{
		yield return new WaitForSeconds (startWait);
		while (true) 
		{
			levelUP ();
			for (int i = 0; i < enemyCount ; i++) 
			{
				CreateEnemy ();
				yield return new WaitForSeconds (spawnWait);
			}
			yield return new WaitForSeconds (waveWait);
		}
	}
	void CreateEnemy ()
	{
		// Distance from the centre between the two range values, then mirrored to the left half
		// the time.
		startPosition = Random.Range (startPositionRange.x, startPositionRange.y);
		if (Random.value > 0.5f) {
			startPosition *= -1;
		}
		// Before wave 3 the first pool is used, except scene 1 picks among the first wave pools;
		// with wave 0 the range is empty and Unity returns 0.
		switch (GameManager.currentScene) {
		case 0:
			if (wave < 3) {
				picker = 0;
			} else {
				picker = Random.Range (0, enemyPool.Length);
			}
			break;
		case 1:
			if (wave < 3) {
				picker = Random.Range (0, wave);
			} else {
				picker = Random.Range (0, enemyPool.Length);
			}
			break;
		case 2:
			picker = 0;
			break;
		}

		enemyPool [picker].Spawn (new Vector3 (startPosition, groundLevel, 0f), Quaternion.identity, parentObject);
	}
	void levelUP ()
	{
		// Defaults: wave 0 waits 2 s, wave 3 waits 1.01 s, and from wave 6 the gap stays at 0.33
		// s.
		spawnWait = Mathf.Clamp (spawnWaitMinMax.y - (spanWaitReducer * wave), spawnWaitMinMax.x, spawnWaitMinMax.y);
		Debug.Log ("spawnWait " + spawnWait);
		// Two more enemies per wave: wave 0 has 10, wave 3 has 16.
		enemyCount = startEnemyCount + wave * 2;
		Debug.Log ("enemyCount " + enemyCount);
		// With 0.07 per wave this is 0.21 at wave 3 and capped at 1 from wave 15.
		speedMult = Mathf.Clamp01 (wave * speedMultiplier);
		Debug.Log ("speedMult " + speedMult);
		wave++;
		if (RC != null) {
			// Uses the incremented wave, so the first wave from startWave 0 sets 0.3.
			switch (wave) {
			case (1):
				RC.RainIntensity = 0.3f;
				break;
			case (2):
				RC.RainIntensity = 0.4f;
				break;
			case (3):
				RC.RainIntensity = 0.6f;
				break;
			case (4):
				RC.RainIntensity = 0.8f;
				break;
			default:
				RC.RainIntensity = 1f;
				break;
			}
		}
		// Fires once per run, when the wave after the increment reaches IntenseMusicWave. An Init
		// clears the flag.
		if (IntenseTriggered == false && wave >= IntenseMusicWave) {
			IntenseTriggered = true;
			MasterAudio.TriggerPlaylistClip ("Intense");
		}
	}
}
