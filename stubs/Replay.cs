// Stand-in for the screen-recording replay plug-in (a device recorder): it records nothing, and
// automatic recording is off.
using UnityEngine;

public class Replay : MonoBehaviour
{
	public static bool autoRec;
}
