// Stand-in for SpriteLighting's SpriteMimic (a shadow sprite that copies its parent): it only
// holds its switch; nothing is drawn.
using UnityEngine;

namespace SpriteLighting
{
	public class SpriteMimic : MonoBehaviour
	{
		public bool enableUpdate;
	}
}
