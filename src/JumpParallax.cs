/*
 * Bounces the main camera and background layers vertically by a curve-shaped offset, each layer
 * scaled by its own factor. Jump restarts the coroutine, and OnDisable stops it and recenters the
 * camera.
 */
using System.Collections;
using UnityEngine;

public class JumpParallax : MonoBehaviour {

	public float duration = 0.5f;
	public float landed = 0.3f;
	public float distance = -0.5f;
	public AnimationCurve damper = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 0f));

	public Transform LayerSky, LayerBuildings, LayerMountains;
	Transform LayerCam;
	public Transform LayerFront;
	float time, pos;

	void Start ()
	{
		LayerCam = Camera.main.transform;
	}

	void OnDisable()
	{
		StopAllCoroutines();
		if(LayerCam != null)
			LayerCam.localPosition = Vector2.zero;
	}
	public void Jump()
	{
		StopAllCoroutines();
		StartCoroutine(_Jump());
	}

	IEnumerator _Jump()
	{
		// time is normalized, so landed is divided by duration (0.3 / 0.5 = 0.6 by default); a
		// jump retriggered after that point moves the curve's first key to its current value, so
		// the new bounce starts where the old one was.
		if(time > landed / duration)
		{
			damper.MoveKey(0, new Keyframe(0f, damper.Evaluate(time)));
		}
		time = 0f;
		while(time < 1)
		{
			// Normalized progress: with duration 0.5, one second advances time by 2.
			time += Time.deltaTime / duration;
			pos = damper.Evaluate(time) * distance;
			LayerSky.localPosition = Vector2.up * pos;
			LayerBuildings.localPosition = Vector2.up * pos * 0.9f;
			LayerMountains.localPosition = Vector2.up * pos * 0.6f;
			LayerCam.localPosition = Vector2.up * pos;

			if(LayerFront)
				LayerFront.localPosition = Vector2.down * pos * 0.3f;

			yield return null;
		}

		LayerSky.localPosition = Vector2.zero;
		LayerBuildings.localPosition = Vector2.zero;
		LayerMountains.localPosition = Vector2.zero;
		LayerCam.localPosition = Vector2.zero;

		if(LayerFront)
			LayerFront.localPosition = Vector2.zero;
	}
}
