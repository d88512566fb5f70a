using UnityEngine;

/// <summary>
/// The player's hit points. Init and Continue refill them to MaxHP; a hit while HP is above 0 takes
/// the damage off, and the hit that reaches 0 raises OnPlayerDied.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
	public static PlayerHealth Instance;
	/// <summary>
	/// 3 by default; a rewarded tip raises it to 4 until AdManager.TipReset takes it back.
	/// </summary>
	public static int MaxHP = 3;

	public delegate void OnHealthHandler (int newHealth, bool init);
	public static event OnHealthHandler OnHealthUpdate;
	public delegate void OnDiedHandler ();
	public static event OnDiedHandler OnPlayerDied;

	int HP;

	void Awake ()
	{	Instance = this;}
	void OnEnable ()
	{	GameManager.OnGameStatus += GameStatus;}
	void OnDisable ()
	{	GameManager.OnGameStatus -= GameStatus;}

	void GameStatus (GameManager.Status status)
	{
		if (status == GameManager.Status.Init || status == GameManager.Status.Continue) {
			HP = MaxHP;
			if (OnHealthUpdate != null) { OnHealthUpdate (HP, true); }
		}
	}

	public void TakeDamage (int damage)
	{
		if (HP > 0) {
			HP = Mathf.Clamp (HP - damage, 0, MaxHP);
			if (OnHealthUpdate != null) { OnHealthUpdate (HP, false); }
			if (HP == 0 && OnPlayerDied != null) { OnPlayerDied (); }
		}
	}
}
