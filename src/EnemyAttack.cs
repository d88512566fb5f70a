/*
 * Trigger under an enemy that deals 1 damage to the player on contact, only in game and while that
 * enemy has HP left.
 */
using UnityEngine;

public class EnemyAttack : MonoBehaviour {

	EnemyHealth thisEH;

	void Awake () 
	{
		thisEH = GetComponentInParent<EnemyHealth> ();
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if (GameManager.inGame && thisEH.HP > 0) {
			PlayerHealth.Instance.TakeDamage (1);	
		}
	}
}
