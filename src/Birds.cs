/*
 * Shows a bird flock at random intervals: every 15 to 25 seconds it picks a direction, flipping
 * the texture sheet and inverting the start rotation together, sets a random flock size, plays,
 * and waits for the system to stop.
 */
using System.Collections;
using UnityEngine;

public class Birds : MonoBehaviour {

	Quaternion startRotation;
	int rnd;
	public int birdsMin = 1;
	public int birdsMax = 11;
	ParticleSystem BirdParticle;
	ParticleSystemRenderer BirdParticleR;
	ParticleSystem.TextureSheetAnimationModule tex;
	ParticleSystem.MainModule mai;
	// Use this for initialization
	void Start () {
		startRotation = transform.localRotation;
		BirdParticle = GetComponent<ParticleSystem> ();
		BirdParticleR = GetComponent<ParticleSystemRenderer> ();
		tex = BirdParticle.textureSheetAnimation;
		mai = BirdParticle.main;
		StartCoroutine (Fly ());
	}
		
	IEnumerator Fly ()
	{
		while (true)
		{
			yield return new WaitForSeconds (Random.Range(15, 26));
			rnd = Random.Range (0,2);
			tex.flipU = rnd;
			if (rnd == 1){	
				transform.localRotation = Quaternion.Inverse(startRotation);
			} else {
				transform.localRotation = startRotation;
			}
			// The upper bound is exclusive, so the defaults give 1 to 10 birds.
			mai.maxParticles = Random.Range (birdsMin, birdsMax);
			BirdParticleR.enabled = true;
			BirdParticle.Play ();
			yield return new WaitWhile (() => BirdParticle.isPlaying);
		}
	}
	void OnBecameInvisible()
	{
		// Clears and hides the flock only once it has stopped emitting.
		if (!BirdParticle.isEmitting){
			BirdParticle.Clear ();
			BirdParticleR.enabled = false;
		}
	}
}
