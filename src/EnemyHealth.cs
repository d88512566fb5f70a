/*
 * Tracks an enemy's hit points and reports changes through serialized UnityEvents; reaching 0 HP
 * adds a score point and moves the object to deadLayer, while Rebirth refills HP and restores
 * enemyLayer.
 */
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class EnemyHealth : MonoBehaviour
{
	public int enemyLayer, deadLayer;
	[SerializeField] int m_HP = 1;
	[SerializeField] int m_MaxHP = 1;

	[SerializeField] TransformEvent m_OnDied;
	[SerializeField] FloatEvent m_OnTakeDamage;
	[SerializeField] VoidEvent m_OnRebirth;

	/// <summary>
	/// Health Points.
	/// </summary>
	public int HP {
		get	{ return m_HP; }
		private set { m_HP = value; }
	}

	/// <summary>
	/// Maximum Health Points.
	/// </summary>
	public int MaxHP { get { return m_MaxHP; } }

	public void TakeDamage (int damage)
	{
		// Damage at 0 HP is ignored, so TakeDamage scores once per life; negative damage heals up
		// to MaxHP.
		if (HP > 0) {
			HP = Mathf.Clamp (HP - damage, 0, MaxHP);

			m_OnTakeDamage.Invoke (damage);

			if (HP <= 0f)
				Die ();
		}
	}

	public void Die ()
	{
		HP = 0;
		GameManager.score++;

		m_OnDied.Invoke (transform);

		gameObject.layer = deadLayer;
	}
	public void Rebirth ()
	{
		HP = MaxHP;

		m_OnRebirth.Invoke ();

		gameObject.layer = enemyLayer;
	}
}
