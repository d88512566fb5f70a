/*
 * Drives one pooled enemy through a coroutine state machine: it spawns on one side, runs toward x
 * = 0, may jump, then alternates attack and idle until killed. Dead stops the coroutine and knocks
 * the now dynamic body away. The first collision after the hit clip ends plays a death clip and
 * calls Activate again, which starts in GETUP because the run clip is not current. GameManager
 * status events park the machine in PAUSE, freeze the body, or end it.
 */
using System.Collections;
using UnityEngine;
using PowerTools;
using DarkTonic.MasterAudio;

public class AgentController : MonoBehaviour {
enum ENEMY_STATE
	{
		INIT,
		IDLE,
		RUN,
		JUMP,
		ATTACK,
		DEAD,
		GETUP,
		PAUSE}

	/// <summary>
	/// oldState keeps the state to return to when a second TogglePause leaves PAUSE.
	/// </summary>
	ENEMY_STATE currentState, oldState;


	public AnimationClip m_run, m_idle,  m_jump, m_getup, m_lean;
	public AnimationClip[] m_attack, m_hit, m_dead;

	SpriteAnim m_anim;
	SpriteRenderer m_sprite;

	float speed;
	Vector2 dir;

	Rigidbody2D cache;
	BoxCollider2D cacheC;
	Coroutine FSM;
	int m_runH, m_idleH, m_jumpH, m_getupH, m_leanH;
	int[] m_attackH, m_hitH, m_deadH;
	GameObject bloodfx;
	Lean.Pool.LeanGameObjectPool bloodPool;
	SpriteLighting.SpriteMimic shadow;

	readonly WaitForSeconds waitHalfSecond = new WaitForSeconds (0.5f);
	readonly Vector3 face_left = new Vector3 (-1f, 1f, 1f);
	readonly Vector3 face_right = new Vector3 (1f, 1f, 1f);
	Vector2 hitPoint = new Vector2 (-0.25f, 0.65f);
	EnemyHealth EH;
	bool jumper;

	public float baseSpeed = 1f;
	bool alive = true;
	public float bloodfxTime = 15.7f;
	public float attackDistance = 0.45f;
	public float JumpAttackDistance = 1f;
	/// <summary>
	/// Per-spawn jitter from INIT in [-0.1, 0.1], reused for the height offset, the sorting order
	/// and the collider offset on landing.
	/// </summary>
	float rand;
	/// <summary>
	/// Offset read in Awake, so each landing offset is computed from it rather than from the
	/// previous landing.
	/// </summary>
	Vector2 colliderOffset;
	void OnEnable ()
	{	GameManager.OnGameStatus += GameStatus;}
	void OnDisable ()
	{	GameManager.OnGameStatus -= GameStatus;}
	void Awake ()
	{
		cache = GetComponent<Rigidbody2D> ();
		cacheC = GetComponent<BoxCollider2D> ();
		colliderOffset = cacheC.offset;
		m_anim = GetComponent<SpriteAnim> ();
		m_sprite = GetComponent<SpriteRenderer> ();
		m_runH = Animator.StringToHash (m_run.name);
		m_idleH = Animator.StringToHash (m_idle.name);
		m_attackH = new int[m_attack.Length];
		for (int i = 0;	i<m_attack.Length; i++) 
		{
			m_attackH [i] = Animator.StringToHash (m_attack[i].name);
		}
		if (m_jump != null) 
		{
			m_jumpH = Animator.StringToHash (m_jump.name);
		}
		m_hitH = new int[m_hit.Length];
		for (int i = 0;	i<m_hit.Length; i++) 
		{
			m_hitH [i] = Animator.StringToHash (m_hit[i].name);
		}
		m_getupH = Animator.StringToHash (m_getup.name);
		m_leanH = Animator.StringToHash (m_lean.name);
		m_deadH = new int[m_dead.Length];
		for (int i = 0;	i<m_dead.Length; i++) 
		{
			m_deadH [i] = Animator.StringToHash (m_dead[i].name);
		}
		GameObject bloodObj = GameObject.Find ("BloodPool");
		if (bloodObj) {
			bloodPool = bloodObj.GetComponent<Lean.Pool.LeanGameObjectPool> ();
		}
		shadow = GetComponentInChildren<SpriteLighting.SpriteMimic> ();
		EH = GetComponent<EnemyHealth> ();
	}

	void GameStatus (GameManager.Status status)
	{
		// Pause only takes effect where the coroutine rereads currentState, as in the RUN loop; on
		// resume the saved state's case runs again from its start.
		if (status == GameManager.Status.TogglePause) 
		{
			if (currentState != ENEMY_STATE.PAUSE) {
				oldState = currentState;
				currentState = ENEMY_STATE.PAUSE;
			} else {
				currentState = oldState;
			}
		} else if (status == GameManager.Status.Init) 
		{
			cache.velocity = Vector2.zero;
			cache.bodyType = RigidbodyType2D.Kinematic;
		} else if (status == GameManager.Status.End) 
		{
			cache.velocity = Vector2.zero;
			cache.bodyType = RigidbodyType2D.Kinematic;
			// Clearing alive also ends the RunnerFSM loop and turns Dead into a no-op.
			alive = false;
			if (FSM != null) {StopCoroutine (FSM);}
		} else if (status == GameManager.Status.EndGUI) 
		{
			m_anim.Pause ();
		}
	}
	/// <summary>
	/// Playing the run clip makes the next Activate start in INIT as a fresh spawn instead of
	/// GETUP.
	/// </summary>
	public void ResetAnim ()
	{
		m_anim.Play (m_run, 0f, m_runH);
	}

	public void Activate ()
	{
		if (m_anim.Clip == m_run) {
			currentState = ENEMY_STATE.INIT;
		} else {
			currentState = ENEMY_STATE.GETUP;
		}
		alive = true;
		FSM = StartCoroutine (RunnerFSM ());
	}
	IEnumerator RunnerFSM ()
	{
		while (alive) 
		{
			switch (currentState) 
			{
			case ENEMY_STATE.INIT:
				// Agents left of x = 0 run and face right, the others run left, so every agent
				// heads toward the centre.
				if (cache.position.x < 0f) {
					dir = Vector2.right;
					transform.localScale = face_right;
				} else {
					dir = Vector2.left;
					transform.localScale = face_left;
				}
				// Example: baseSpeed 1 with speedMult 0.21 gives 1.21 after the clamp, minus 0.1
				// to 0.3, so 0.91 to 1.11.
				speed = Mathf.Clamp (baseSpeed + EnemyManager.speedMult, 0f, 2f) - Random.Range (0.1f, 0.3f);
				EH.Rebirth ();
				rand = Random.Range (-0.1f, 0.1f); // caso existam dois NPCs no mesmo lugar
				// A lower agent draws in front: rand -0.05 moves it down 0.05 and gives order 50.
				m_sprite.sortingOrder = Mathf.RoundToInt (-rand * 1000f);
				transform.position += new Vector3(0f, rand, 0f);
				shadow.enableUpdate = true;
				cache.velocity = Vector2.zero;
				cache.bodyType = RigidbodyType2D.Kinematic;
				if (m_jump == null) {
					jumper = false;
				} else {
					jumper = (Random.Range (0, 2) > 0);
				}
				currentState = ENEMY_STATE.RUN;
				// Shadow updating stays on for the one frame after the position shift, then is off
				// while running.
				yield return null;
				shadow.enableUpdate = false;
				break;
			case ENEMY_STATE.GETUP:
				// Inside JumpAttackDistance + 0.5 of x = 0 (1.5 by default) there is no room to
				// jump, so the agent only walks, as does an agent without a jump clip.
				if (m_jump == null || Mathf.Abs (cache.position.x) < (JumpAttackDistance + 0.5f)) {
					jumper = false;
				} else {
					jumper = (Random.Range (0, 2) > 0);
				}
				// Held back while the player's special attack runs, both before and after the
				// random delay.
				while (PlayerController.inSpecialAttack) {yield return null;}
				yield return new WaitForSeconds (Random.Range (2f, 4f));
				while (PlayerController.inSpecialAttack) {yield return null;}
				cache.velocity = Vector2.zero;
				cache.bodyType = RigidbodyType2D.Kinematic;
				shadow.enableUpdate = false;
				m_anim.Play (m_lean, 1f, m_leanH);
				yield return new WaitWhile (() => m_anim.IsPlaying (m_lean));
				yield return new WaitForSeconds (Random.Range (2f, 5f));
				m_anim.Play (m_getup, 1f, m_getupH);
				yield return new WaitWhile (() => m_anim.IsPlaying (m_getup));
				currentState = ENEMY_STATE.RUN;
				// HP and enemyLayer return only after the getup clip ends, so the lying agent
				// keeps what Die left.
				EH.Rebirth ();
				break;
			case ENEMY_STATE.PAUSE:
				yield return null;
				break;
			case ENEMY_STATE.IDLE:
				// IDLE always hands over to ATTACK, so at the centre the agent alternates attack
				// and idle with half a second between.
				m_anim.Play (m_idle, 1f, m_idleH);
				currentState = ENEMY_STATE.ATTACK;
				yield return waitHalfSecond;
				break;
			case ENEMY_STATE.RUN:
				m_anim.Play (m_run, speed, m_runH);
				// Moves once per physics step; the jump check comes first, so with the defaults 1
				// and 0.45 a jumper leaves at |x| < 1 and others run on to |x| < 0.45.
				while (currentState == ENEMY_STATE.RUN) 
				{
					cache.MovePosition (cache.position + dir *  Time.deltaTime * speed);
					if (jumper && Mathf.Abs (cache.position.x) < JumpAttackDistance) {
						currentState = ENEMY_STATE.JUMP;
					} else if (Mathf.Abs (cache.position.x) < attackDistance) {
						currentState = ENEMY_STATE.ATTACK;
					}
					yield return new WaitForFixedUpdate ();
				}
				break;
			case ENEMY_STATE.JUMP:
				// IDLE is set before the loop, so after landing the agent attacks without
				// returning to RUN; it keeps moving while the jump clip plays.
				m_anim.Play (m_jump, speed, m_jumpH);
				currentState = ENEMY_STATE.IDLE;
				while (m_anim.IsPlaying (m_jump)) 
				{
					cache.MovePosition (cache.position + dir *  Time.deltaTime * speed);
					yield return new WaitForFixedUpdate ();
				}
				break;
			case ENEMY_STATE.ATTACK:
					// rnd is captured by the wait lambda, so the wait tracks the clip that was
					// started.
					int rnd = Random.Range (0, m_attack.Length);
					m_anim.Play (m_attack[rnd], 1f, m_attackH[rnd]);
					currentState = ENEMY_STATE.IDLE;
					yield return new WaitWhile (() => m_anim.IsPlaying (m_attack[rnd]));
				break;
			}
		}
	}
	public void Dead ()
	{
		// Only the first call per life acts; alive stays false until Activate.
		if (alive) 
		{
			alive = false;
			if (FSM != null) {StopCoroutine (FSM);}
			cache.bodyType = RigidbodyType2D.Dynamic;
			// Knockback opposite to the running direction: horizontal 0.8 to 2.8, vertical 2 to 5.
			cache.AddForce(new Vector2((0.4f + Random.value) * 2f * -dir.x, Random.Range(2f, 5f)), ForceMode2D.Impulse);
			if (m_hit.Length > 1) {
				int rnd = Random.Range (0, m_hit.Length);
				m_anim.Play (m_hit [rnd], 1f, m_hitH [rnd]);
			} else {
				m_anim.Play (m_hit [0], 1f, m_hitH [0]);
			}
			// Blood needs the global setting and the pool found in Awake; each effect is despawned
			// after bloodfxTime seconds.
			if (GameController.blood && bloodPool != null) {
				bloodfx = bloodPool.Spawn (hitPoint, Quaternion.identity, transform);
				bloodPool.Despawn (bloodfx, bloodfxTime);	
			}
		}
	}
	void OnCollisionEnter2D (Collision2D other)
	{
		// Acts only on a collision after death once the hit clip has stopped, then lays the agent
		// down and restarts the state machine.
		if (!alive && !m_anim.IsPlaying ()) {
			if (m_dead.Length > 1) {
				int rnd = Random.Range (0, m_dead.Length);
				m_anim.Play (m_dead [rnd], 1f, m_deadH [rnd]);
			} else {
				m_anim.Play (m_dead [0], 1f, m_deadH [0]);
			}
			m_anim.Stop ();
			MasterAudio.PlaySoundAndForget ("agent_bodyfall");
			shadow.enableUpdate = true;
			m_sprite.sortingOrder = Mathf.RoundToInt (-rand * 1000f);
			// Sets the collider below its original offset by the same rand that raised the sprite
			// in INIT, so repeated landings do not move it further.
			cacheC.offset = new Vector2(colliderOffset.x, colliderOffset.y - rand);
			Activate ();
		}
	}

	void FootStep ()
	{
		MasterAudio.PlaySoundAndForget ("agent_footstep");	
	}
	void AgentTalk ()
	{
		MasterAudio.PlaySoundAndForget ("agent_voc");	
	}
}
