// Stand-in for PowerTools' SpriteAnim (the sprite animation player): plays a clip at a speed over
// its length (looping clips loop), sends the clip's animation events to its object by name and
// applies the clip's "m_IsActive" curves to the children they name. No sprite is drawn.
using System.Linq;
using UnityEngine;

namespace PowerTools
{
	public class SpriteAnim : MonoBehaviour
	{
		AnimationClip clip;
		float time, speed = 1f;
		bool playing;

		public AnimationClip Clip => clip;

		public void Play (AnimationClip clip, float speed = 1f, int hash = 0)
		{
			if (this.clip != null && this.clip != clip)
				foreach (var curve in this.clip.activeCurves) Child (curve.Key)?.gameObject.SetActive (false);
			this.clip = clip;
			this.speed = speed;
			time = 0f;
			playing = true;
			Fire (-1f, 0f);
			ApplyCurves ();
		}

		public bool IsPlaying () => playing && clip != null && (clip.isLooping || time < clip.length);
		public bool IsPlaying (AnimationClip clip) => IsPlaying () && this.clip == clip;
		public void Pause () { speed = 0f; }
		public void Stop () { playing = false; }

		void Update ()
		{
			if (!IsPlaying () || speed == 0f) return;
			float from = time;
			time += Time.deltaTime * speed;
			if (clip.isLooping && time >= clip.length) {
				Fire (from, clip.length);
				from = -1f;
				time %= clip.length;
			}
			Fire (from, time);
			ApplyCurves ();
		}

		void Fire (float from, float to)
		{
			foreach (var e in clip.events.Where (e => e.time > from && e.time <= to).ToList ()) SendMessage (e.functionName);
		}

		void ApplyCurves ()
		{
			foreach (var curve in clip.activeCurves) {
				var child = Child (curve.Key);
				if (child != null) child.gameObject.SetActive (curve.Value.Evaluate (System.Math.Min (time, clip.length)) > 0.5f);
			}
		}

		Transform Child (string path)
		{
			var t = transform;
			foreach (var name in path.Split ('/')) {
				t = Enumerable.Range (0, t.childCount).Select (t.GetChild).FirstOrDefault (c => c.name == name);
				if (t == null) return null;
			}
			return t;
		}
	}
}
