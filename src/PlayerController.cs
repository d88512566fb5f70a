using System.Collections;
using UnityEngine;
using CloudOnce;
using InControl;

/// <summary>
/// The player stands at x = 0. Left and right strike the nearest living enemy within reach on that
/// side; the special attack spends a charge, downs every living enemy, lasts specialDuration and
/// is then unavailable for the cooldown (speedUpCooldown while the speed-up is on).
/// </summary>
public class PlayerController : MonoBehaviour
{
	public enum SAttack
	{
		Active,
		Start,
		End,
		Miss,
		NA}

	public delegate void OnSpecialAttackHandler (SAttack status, float duration);
	public static event OnSpecialAttackHandler OnSpecialAttack;

	/// <summary>
	/// 3 by default; a rewarded tip raises it to 4 until AdManager.TipReset takes it back.
	/// </summary>
	public static int MaxSAC = 3;
	public static int SAC;
	public static bool inSpecialAttack;
	public static bool allowSpecialAttack;
	public static float myTimeScale = 1f;

	[SerializeField] float reach = 1f;
	[SerializeField] float specialDuration = 3f;
	[SerializeField] float cooldown = 10f;
	[SerializeField] float speedUpCooldown = 5f;

	void OnEnable ()
	{	GameManager.OnGameStatus += GameStatus;}
	void OnDisable ()
	{	GameManager.OnGameStatus -= GameStatus;}

	void GameStatus (GameManager.Status status)
	{
		if (status == GameManager.Status.Init) {
			StopAllCoroutines ();
			SAC = MaxSAC;
			inSpecialAttack = false;
			allowSpecialAttack = true;
			Raise (SAttack.Active, 0f);
		}
	}

	void Update ()
	{
		if (GameManager.inGame && !GameManager.isPaused) {
			InputDevice device = InputManager.ActiveDevice;
			if (device.DPadLeft.WasPressed) { Strike (-1f); }
			if (device.DPadRight.WasPressed) { Strike (1f); }
			if (device.Action1.WasPressed) { Special (); }
		}
	}

	void Strike (float side)
	{
		EnemyHealth target = null;
		float nearest = reach;
		foreach (EnemyHealth enemy in FindObjectsOfType<EnemyHealth> ()) {
			float x = (enemy.transform.position.x - transform.position.x) * side;
			if (enemy.HP > 0 && x > 0f && x <= nearest) {
				target = enemy;
				nearest = x;
			}
		}
		if (target != null) {
			target.TakeDamage (1);
		} else {
			Raise (SAttack.Miss, 0f);
		}
	}

	void Special ()
	{
		if (allowSpecialAttack && SAC > 0) {
			StartCoroutine (SpecialAttack ());
		} else {
			Raise (SAttack.NA, 0f);
		}
	}

	IEnumerator SpecialAttack ()
	{
		SAC--;
		CloudVariables.SAEverUsed = true;
		// Not allowed again until the cooldown after the attack has passed.
		allowSpecialAttack = false;
		inSpecialAttack = true;
		Raise (SAttack.Start, specialDuration);
		foreach (EnemyHealth enemy in FindObjectsOfType<EnemyHealth> ()) {
			if (enemy.HP > 0) { enemy.TakeDamage (enemy.HP); }
		}
		yield return new WaitForSeconds (specialDuration);
		inSpecialAttack = false;
		float wait = GameManager.speedUpEnabled ? speedUpCooldown : cooldown;
		Raise (SAttack.End, wait);
		yield return new WaitForSeconds (wait);
		allowSpecialAttack = true;
	}

	void Raise (SAttack status, float duration)
	{
		if (OnSpecialAttack != null) { OnSpecialAttack (status, duration); }
	}
}
