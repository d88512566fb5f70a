// Stand-in for the rain effect's controller (a particle renderer): holds the intensity it would
// show and prints each change.
using System;
using UnityEngine;

public class RainController : MonoBehaviour
{
	float intensity;
	public float RainIntensity {
		get { return intensity; }
		set { intensity = value; Console.WriteLine ("[Rain] intensity " + value); }
	}
}
