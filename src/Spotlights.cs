/*
 * Swings this object about z between -maxRotation and +maxRotation degrees along a sine wave, each
 * instance with a random rate of 0.1–0.2 and a 0–30 s time offset, so the lights drift out of
 * step.
 */
using UnityEngine;

public class Spotlights : MonoBehaviour {

	public float maxRotation = 45f;

	private Transform cache;

	private float rnd;
	private const float speed = 0.1f;
	private float startTime;

	void Start () {
		cache = transform;
		rnd = UnityEngine.Random.Range( speed, 2f * speed );
		startTime = UnityEngine.Random.Range( 0f, 30f );
	}

	void Update () {
		cache.localEulerAngles = new Vector3( 0f, 0f, maxRotation * Mathf.Sin( ( Time.time + startTime ) * rnd ) );
	}
}
