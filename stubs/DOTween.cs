// Stand-in for DOTween (DG.Tweening) and its DOTweenAnimation component: a working replacement whose
// tweens interpolate on the engine's frames (scaled, or unscaled with SetUpdate(true)), with ids,
// delays, loops, the eases the game names, From, relative tweens, sequences and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Only seven eases exist here, while DOTween offers many more; an ease missing from this list
	/// cannot be named at all.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutElastic, InOutFlash, OutBounce }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast }
	public delegate void TweenCallback ();
	public delegate void TweenCallback<in T> (T value);

	public class Tween
	{
		internal object id;
		internal float delay, duration, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal bool unscaled, isFrom, isRelative, started, completed, killed, paused, nested;
		internal TweenCallback onComplete, onKill, onPlay;
		/// <summary>Run when the tween starts: reads the start value and returns the setter of a progress.</summary>
		internal Func<Action<float>> setup;
		internal Action<float> apply;

		internal float Full => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

		internal virtual void Goto (float pos)
		{
			position = pos;
			if (pos < delay || killed) return;
			if (!started) {
				started = true;
				if (setup != null) apply = setup ();
				onPlay?.Invoke ();
			}
			float t = pos - delay, p = 1f;
			if (duration > 0f) {
				int index = loops >= 0 && t >= duration * loops ? loops - 1 : (int)Math.Floor (t / duration);
				p = Math.Min (1f, (t - index * duration) / duration);
				if (loopType == LoopType.Yoyo && index % 2 == 1) p = 1f - p;
			}
			apply?.Invoke (Eased (p));
			if (!completed && pos >= Full) {
				completed = true;
				onComplete?.Invoke ();
			}
		}

		float Eased (float p)
		{
			if (curve != null) return curve.Evaluate (p);
			switch (ease) {
			case Ease.InQuad: return p * p;
			case Ease.OutQuad: return p * (2f - p);
			case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : 1f - (2f - 2f * p) * (2f - 2f * p) / 2f;
			case Ease.OutElastic: return p <= 0f || p >= 1f ? p : (float)(Math.Pow (2, -10 * p) * Math.Sin ((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			case Ease.OutBounce:
				if (p < 1 / 2.75f) return 7.5625f * p * p;
				if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
				if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
				p -= 2.625f / 2.75f; return 7.5625f * p * p + 0.984375f;
			// InOutFlash has no case above, so it moves linearly here, unlike DOTween, where it
			// gives a flashing ease.
			default: return p;
			}
		}

		internal void DoKill (bool complete)
		{
			if (killed) return;
			if (complete && !completed && loops >= 0) Goto (Full);
			killed = true;
			DOTween.active.Remove (this);
			onKill?.Invoke ();
		}
	}

	public class Tweener : Tween { }

	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>> ();
		float lastStart;

		internal Sequence ()
		{
			ease = Ease.Linear;
			apply = p => { foreach (var item in items) item.Value.Goto (p * duration - item.Key); };
		}

		internal void Add (Tween t, float at)
		{
			t.nested = true;
			DOTween.active.Remove (t);
			items.Add (new KeyValuePair<float, Tween> (at, t));
			lastStart = at;
			duration = Math.Max (duration, at + t.Full);
		}

		internal float LastStart => lastStart;
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween> ();

		internal static void Reset () { active.Clear (); }

		internal static T Add<T> (T t) where T : Tween
		{
			active.Add (t);
			return t;
		}

		/// <summary>Advances every running tween; called by the engine once a frame.</summary>
		internal static void Step (float deltaTime, float unscaledDeltaTime)
		{
			foreach (var t in active.ToList ()) {
				if (t.killed || t.paused || t.nested) continue;
				t.Goto (t.position + (t.unscaled ? unscaledDeltaTime : deltaTime));
				if (t.completed) t.DoKill (false);
			}
		}

		static IEnumerable<Tween> WithId (object id) => active.Where (t => !t.killed && Equals (t.id, id)).ToList ();

		public static Sequence Sequence () => Add (new Sequence ());

		public static int Kill (object id, bool complete = false)
		{
			var list = WithId (id).ToList ();
			foreach (var t in list) t.DoKill (complete);
			return list.Count;
		}

		public static int Complete (object id)
		{
			var list = WithId (id).Where (t => !t.completed).ToList ();
			foreach (var t in list) t.DoKill (true);
			return list.Count;
		}

		public static bool IsTweening (object id, bool alsoCheckIfIsPlaying = false) => WithId (id).Any (t => !t.completed && (!alsoCheckIfIsPlaying || !t.paused));

		public static int TogglePause (object id)
		{
			var list = WithId (id).ToList ();
			foreach (var t in list) t.paused = !t.paused;
			return list.Count;
		}

		/// <summary>A tween of any value: from its value at the start (or to it, with From) to the end value.</summary>
		internal static Tweener To<T> (Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			var tw = new Tweener { duration = duration };
			tw.setup = () => {
				T from = get (), to = tw.isRelative ? add (from, end) : end;
				if (tw.isFrom) { var swap = from; from = to; to = swap; }
				return p => set (lerp (from, to, p));
			};
			return Add (tw);
		}

		internal static Tweener To (Func<float> get, Action<float> set, float end, float duration) => To (get, set, end, duration, Mathf.Lerp, (a, b) => a + b);
		internal static Tweener To (Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) => To (get, set, end, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);

		/// <summary>Moves around the start value, vibrato times, shrinking to nothing when fadeOut is set.</summary>
		internal static Tweener Shake (Func<Vector3> get, Action<Vector3> set, float duration, Vector3 strength, int vibrato, bool fadeOut)
		{
			var tw = new Tweener { duration = duration, ease = Ease.Linear };
			tw.setup = () => {
				var start = get ();
				var dirs = Enumerable.Range (0, Math.Max (1, vibrato)).Select (i => new Vector3 (UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-1f, 1f))).ToArray ();
				return p => set (p >= 1f ? start : start + Vector3.Scale (dirs [Math.Min (dirs.Length - 1, (int)(p * dirs.Length))], strength) * (fadeOut ? 1f - p : 1f));
			};
			return Add (tw);
		}

		internal static Tweener Punch (Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato)
		{
			var tw = new Tweener { duration = duration, ease = Ease.Linear };
			tw.setup = () => {
				var start = get ();
				return p => set (start + punch * (Mathf.Sin (p * Mathf.PI * vibrato) * (1f - p)));
			};
			return Add (tw);
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall (float delay, TweenCallback callback, bool ignoreTimeScale = true) => DOTween.Add (new Tween { delay = delay, unscaled = ignoreTimeScale, onComplete = callback });

		public static Tweener Float (float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			float value = from;
			return DOTween.To (() => value, v => { value = v; onVirtualUpdate (v); }, to, duration);
		}
	}

	public static class TweenExtensions
	{
		public static void Kill (this Tween t, bool complete = false) { t?.DoKill (complete); }
		public static void Complete (this Tween t) { if (t != null && !t.killed && t.loops >= 0) t.DoKill (true); }
		public static bool IsComplete (this Tween t) => t != null && t.completed;
		public static bool IsActive (this Tween t) => t != null && !t.killed;
		public static CustomYieldInstruction WaitForCompletion (this Tween t) => new WaitWhile (() => !t.killed && !t.completed);
	}

	public static class TweenSettingsExtensions
	{
		public static T SetId<T> (this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetUpdate<T> (this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetDelay<T> (this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T> (this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
		public static T SetEase<T> (this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
		public static T SetLoops<T> (this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetRelative<T> (this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
		public static T From<T> (this T t) where T : Tweener { t.isFrom = true; return t; }
		public static T OnComplete<T> (this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T> (this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
		public static T OnPlay<T> (this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
		public static Sequence Append (this Sequence s, Tween t) { s.Add (t, s.duration); return s; }
		public static Sequence Join (this Sequence s, Tween t) { s.Add (t, s.LastStart); return s; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade (this CanvasGroup target, float endValue, float duration) => DOTween.To (() => target.alpha, v => target.alpha = v, endValue, duration);
		public static Tweener DOFade (this Graphic target, float endValue, float duration) => DOTween.To (() => target.color.a, v => target.color = new Color (target.color.r, target.color.g, target.color.b, v), endValue, duration);
		public static Tweener DOFillAmount (this Image target, float endValue, float duration) => DOTween.To (() => target.fillAmount, v => target.fillAmount = v, endValue, duration);
		public static Tweener DOText (this Text target, string endValue, float duration)
		{
			return DOTween.To (() => 0f, p => target.text = endValue.Substring (0, Mathf.RoundToInt (p * endValue.Length)), 1f, duration).SetEase (Ease.Linear);
		}
		public static Tweener DOAnchorPos (this RectTransform target, Vector2 endValue, float duration) => DOTween.To (() => (Vector3)target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
		public static Tweener DOScale (this Transform target, float endValue, float duration) => DOTween.To (() => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
		public static Tweener DOLocalMoveY (this Transform target, float endValue, float duration) => DOTween.To (() => target.localPosition.y, v => target.localPosition = new Vector3 (target.localPosition.x, v, target.localPosition.z), endValue, duration);
		/// <summary>
		/// The mode is ignored: each Euler angle is lerped on its own, so going from 350 to 10
		/// degrees turns back through 340 degrees; DOTween's Fast mode takes the shortest route.
		/// </summary>
		public static Tweener DOLocalRotate (this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => DOTween.To (() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
		/// <summary>
		/// Elasticity is ignored here; in DOTween it sets how far the punch swings back past the
		/// start, from none at 0 to a full swing at 1.
		/// </summary>
		public static Tweener DOPunchScale (this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) => DOTween.Punch (() => target.localScale, v => target.localScale = v, punch, duration, vibrato);
		public static Tweener DOShakeScale (this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut) => DOTween.Shake (() => target.localScale, v => target.localScale = v, duration, Vector3.one * strength, vibrato, fadeOut);
		/// <summary>
		/// Snapping is ignored here; in DOTween it rounds each shaken value to whole numbers.
		/// </summary>
		public static Tweener DOShakePosition (this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut) => DOTween.Shake (() => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, fadeOut);
		public static Tweener DOShakeRotation (this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut) => DOTween.Shake (() => target.localEulerAngles, v => target.localEulerAngles = v, duration, strength, vibrato, fadeOut);
		public static Tweener DOShakeAnchorPos (this RectTransform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut) => DOTween.Shake (() => (Vector3)target.anchoredPosition, v => target.anchoredPosition = v, duration, new Vector3 (strength, strength, 0), vibrato, fadeOut);
	}

	/// <summary>
	/// The inspector-made tween of a UI panel: one 0-to-1 value over duration on unscaled time,
	/// played forward or backward, shown as the alpha of a CanvasGroup on its object.
	/// </summary>
	public class DOTweenAnimation : MonoBehaviour
	{
		public float duration = 0.5f;
		float value;
		int direction;

		public float progress => value;

		/// <summary>
		/// FromHere is ignored: the value always restarts from 0, whereas DOTween's fromHere
		/// restarts from the current position.
		/// </summary>
		public void DORestart (bool fromHere = false) { value = 0f; direction = 1; Show (); }
		public void DORewind () { value = 0f; direction = 0; Show (); }
		public void DOPlayBackwards () { direction = -1; }
		public void DOPlay () { direction = 1; }
		public void DOPause () { direction = 0; }
		public void DOComplete () { value = 1f; direction = 0; Show (); }

		void Update ()
		{
			if (direction == 0) return;
			value = Mathf.Clamp01 (value + direction * Time.unscaledDeltaTime / duration);
			if (value == 0f || value == 1f) direction = 0;
			Show ();
		}

		void Show ()
		{
			// Only the alpha of a CanvasGroup is driven here; DOTween's component can animate many
			// other targets chosen in the inspector.
			var group = GetComponent<CanvasGroup> ();
			if (group != null) group.alpha = value;
		}
	}
}
