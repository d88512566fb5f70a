// Stand-in for Lean Pool: a working replacement that reuses clones of a pool's prefab, raising the
// OnSpawn and OnDespawn events of a LeanPoolable on the clone, with delayed despawns on game time.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Lean.Pool
{
	public class LeanPoolable : MonoBehaviour
	{
		public UnityEvent OnSpawn = new UnityEvent (), OnDespawn = new UnityEvent ();
	}

	public class LeanGameObjectPool : MonoBehaviour
	{
		public GameObject Prefab;
		readonly List<GameObject> spawned = new List<GameObject> (), despawned = new List<GameObject> ();
		readonly Dictionary<GameObject, float> delayed = new Dictionary<GameObject, float> ();

		public int Spawned => spawned.Count;

		/// <summary>Places a free clone (or a new one) at the local position under parent and activates it.</summary>
		public GameObject Spawn (Vector3 position, Quaternion rotation, Transform parent = null)
		{
			despawned.RemoveAll (c => c == null);
			GameObject clone;
			if (despawned.Count > 0) {
				clone = despawned [0];
				despawned.RemoveAt (0);
			} else {
				clone = Instantiate (Prefab, transform);
				clone.SetActive (false);
			}
			clone.transform.SetParent (parent);
			clone.transform.localPosition = position;
			clone.transform.localRotation = rotation;
			spawned.Add (clone);
			clone.SetActive (true);
			var poolable = clone.GetComponent<LeanPoolable> ();
			if (poolable != null) poolable.OnSpawn.Invoke ();
			return clone;
		}

		public void Despawn (GameObject clone, float delay = 0f)
		{
			if (delay > 0f) {
				delayed [clone] = delay;
				return;
			}
			delayed.Remove (clone);
			if (!spawned.Remove (clone) || clone == null) return;
			var poolable = clone.GetComponent<LeanPoolable> ();
			if (poolable != null) poolable.OnDespawn.Invoke ();
			clone.SetActive (false);
			clone.transform.SetParent (transform);
			despawned.Add (clone);
		}

		public void DespawnAll ()
		{
			foreach (var clone in spawned.ToList ()) Despawn (clone);
		}

		void Update ()
		{
			foreach (var clone in delayed.Keys.ToList ()) {
				delayed [clone] -= Time.deltaTime;
				if (delayed [clone] <= 0f) Despawn (clone);
			}
		}
	}

	public static class LeanPool
	{
		public static void DespawnAll ()
		{
			foreach (var pool in Object.FindObjectsOfType<LeanGameObjectPool> ()) pool.DespawnAll ();
		}
	}
}
