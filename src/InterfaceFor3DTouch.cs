/*
 * Holds SceneLoader and SocialShare references; the private quick-action handler has an empty
 * body.
 */
using UnityEngine;

public class InterfaceFor3DTouch : MonoBehaviour {
	public SceneLoader SL;
	public SocialShare SS;

	private void ExecuteQuickAction(string para)
	{
	}

}
