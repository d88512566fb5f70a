// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.Events): a plain
// engine that runs the game's scripts on fixed 1/60 s frames with Unity's messages, coroutines,
// scenes, prefs and a plain 2D physics. It renders nothing; `Engine` is the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Drives the game's scripts without drawing anything. The host calls Engine.Reset, registers
	/// scene builders, boots and then steps frames. Each Step advances time by exactly 1/60 s, runs
	/// queued scene loads, sends Start to new behaviours, takes one physics step, resumes
	/// coroutines and sends Update. Objects, components and their activation state live in Engine's
	/// static collections.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 up => new Vector2 (0, 1);
		public static Vector2 down => new Vector2 (0, -1);
		public static Vector2 left => new Vector2 (-1, 0);
		public static Vector2 right => new Vector2 (1, 0);
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static Vector2 operator * (float d, Vector2 a) => new Vector2 (a.x * d, a.y * d);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
		public override string ToString () => $"({x:0.00}, {y:0.00})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 down => new Vector3 (0, -1, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator * (float d, Vector3 a) => a * d;
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public override string ToString () => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	/// <summary>Holds a rotation about z only, which is all a 2D game turns.</summary>
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);
		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);
		public static Quaternion Euler (Vector3 e) => new Quaternion (0, 0, Mathf.Sin (e.z * Mathf.Deg2Rad / 2), (float)Math.Cos (e.z * Mathf.Deg2Rad / 2));
		public Vector3 eulerAngles => new Vector3 (0, 0, Mathf.Repeat (2 * (float)Math.Atan2 (z, w) * Mathf.Rad2Deg, 360));
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color (1, 1, 1);
		public override string ToString () => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
		public static float Clamp (float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp (int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01 (float v) => Clamp (v, 0f, 1f);
		public static float Abs (float v) => Math.Abs (v);
		public static int RoundToInt (float v) => (int)Math.Round (v, MidpointRounding.ToEven);
		public static float Repeat (float t, float length) => Clamp (t - (float)Math.Floor (t / length) * length, 0f, length);
		public static float Sign (float f) => f >= 0f ? 1f : -1f;
		public static float Sin (float f) => (float)Math.Sin (f);
		public static float Lerp (float a, float b, float t) => a + (b - a) * t;
	}

	public static class Random
	{
		static System.Random rng = new System.Random ();
		public static void InitState (int seed) { rng = new System.Random (seed); }
		public static float value => (float)rng.NextDouble ();
		public static float Range (float min, float max) => min + (max - min) * value;
		public static int Range (int min, int max) => max <= min ? min : rng.Next (min, max);
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe (float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Keys with zero tangents: a smoothstep between neighbouring keys, flat outside them.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }
		public void MoveKey (int index, Keyframe key) { keys [index] = key; }
		public float Evaluate (float t)
		{
			if (keys.Length == 0) return 0f;
			if (t <= keys [0].time) return keys [0].value;
			for (int i = 1; i < keys.Length; i++) {
				if (t <= keys [i].time) {
					float u = (t - keys [i - 1].time) / (keys [i].time - keys [i - 1].time);
					return Mathf.Lerp (keys [i - 1].value, keys [i].value, u * u * (3f - 2f * u));
				}
			}
			return keys [keys.Length - 1].value;
		}
	}

	public interface ILogger { bool logEnabled { get; set; } }
	class Logger : ILogger { public bool logEnabled { get; set; } = true; }

	public static class Debug
	{
		public static ILogger unityLogger { get; } = new Logger ();
		/// <summary>
		/// Always true here; in Unity it is false in a non-development player build.
		/// </summary>
		public static bool isDebugBuild => true;
		public static void Log (object message) { if (unityLogger.logEnabled) Console.WriteLine (message); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
	public delegate void AdvertisingIdentifierCallback (string advertisingId, bool trackingEnabled, string errorMsg);

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = ".";
		/// <summary>
		/// Always "1.0"; Unity returns the project's version setting.
		/// </summary>
		public static string version => "1.0";
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		/// <summary>
		/// Only prints the address; nothing is opened.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("[Application] OpenURL " + url); }
		public static void Quit () { Console.WriteLine ("[Application] Quit"); Engine.QuitRequested = true; }
		/// <summary>Answers at once with the device's advertising ID and tracking setting (see Engine).</summary>
		public static bool RequestAdvertisingIdentifierAsync (AdvertisingIdentifierCallback callback)
		{
			callback (Engine.AdvertisingId, Engine.TrackingEnabled, string.Empty);
			return true;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString ();
		public static string deviceModel => "PC (" + Environment.MachineName + ")";
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public static class Handheld
	{
		public static void Vibrate () { Console.WriteLine ("[Handheld] Vibrate"); }
	}

	public static class WWW
	{
		public static string EscapeURL (string s) => Uri.EscapeDataString (s).Replace ("%20", "+");
	}

	public static class Resources
	{
		/// <summary>
		/// Reports itself finished at once, where Unity's unload completes asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets () => new AsyncOperation { isDone = true, progress = 1f };
	}

	public enum KeyCode { None, Escape, Space, Return }

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode> (), pending = new HashSet<KeyCode> ();
		public static bool GetKeyDown (KeyCode key) => down.Contains (key);
	}

	/// <summary>Stored in "PlayerPrefs.txt" under Application.persistentDataPath, written on every set.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string> ();
		static string file => Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");

		internal static void Load ()
		{
			values.Clear ();
			if (File.Exists (file)) {
				foreach (var line in File.ReadAllLines (file)) {
					int tab = line.IndexOf ('\t');
					if (tab > 0) values [line.Substring (0, tab)] = line.Substring (tab + 1);
				}
			}
		}
		public static bool HasKey (string key) => values.ContainsKey (key);
		/// <summary>
		/// Values are kept as text, so GetInt accepts any key whose text parses as an int,
		/// including one set with SetString, while Unity keeps each key's type and returns the
		/// default on a mismatch.
		/// </summary>
		public static int GetInt (string key, int defaultValue = 0) => values.TryGetValue (key, out var v) && int.TryParse (v, out int i) ? i : defaultValue;
		public static float GetFloat (string key, float defaultValue = 0f) => values.TryGetValue (key, out var v) && float.TryParse (v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		public static string GetString (string key, string defaultValue = "") => values.TryGetValue (key, out var v) ? v : defaultValue;
		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }
		public static void SetFloat (string key, float value) { SetString (key, value.ToString ("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString (string key, string value)
		{
			values [key] = value;
			Save ();
		}
		public static void Save ()
		{
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllLines (file, values.Select (kv => kv.Key + "\t" + kv.Value));
		}
	}

	[AttributeUsage (AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent (Type type) { } }
	[AttributeUsage (AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string m_name;
		public virtual string name { get { return m_name; } set { m_name = value; } }

		public static bool operator == (Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) => !(a == b);
		public static implicit operator bool (Object o) => !(o is null) && !o.destroyed;
		public override bool Equals (object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode () => base.GetHashCode ();

		/// <summary>
		/// The delay t is ignored and destruction happens at once, OnDisable and OnDestroy
		/// included, where Unity destroys after t seconds and never before the current Update loop
		/// ends; code that reads a destroyed object later in the same frame sees it as null here
		/// but not in Unity.
		/// </summary>
		public static void Destroy (Object obj, float t = 0f)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) Engine.DestroyObject (go);
			else if (obj is Component c) Engine.DestroyComponent (c);
			else obj.destroyed = true;
		}

		public static T FindObjectOfType<T> () where T : Object => FindObjectsOfType<T> ().FirstOrDefault ();
		public static T[] FindObjectsOfType<T> () where T : Object => Engine.ActiveComponents (typeof (T)).Cast<T> ().ToArray ();

		public static T Instantiate<T> (T original) where T : Object => (T)Engine.Clone (original, null);
		public static T Instantiate<T> (T original, Transform parent) where T : Object => (T)Engine.Clone (original, parent);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal int scene;
		public int layer;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; private set; }
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			scene = Engine.sceneForNewObjects;
			// Every object gets a RectTransform, where Unity gives a plain Transform to objects
			// that are not UI.
			transform = new RectTransform ();
			transform.gameObject = this;
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));
		public Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			Engine.FillSerialized (c);
			components.Add (c);
			if (!Engine.building && activeInHierarchy) Engine.Activate (c);
			return c;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) => transform.Walk ().Where (t => includeInactive || t.gameObject.activeInHierarchy).SelectMany (t => t.gameObject.components.OfType<T> ()).ToArray ();
		/// <summary>
		/// Walks from the object itself through every ancestor, inactive ones included; Unity's
		/// default call leaves out components on inactive objects.
		/// </summary>
		public T[] GetComponentsInParent<T> () => transform.Ancestors ().SelectMany (t => t.gameObject.components.OfType<T> ()).ToArray ();
		public T GetComponentInParent<T> () => GetComponentsInParent<T> ().FirstOrDefault ();
		public bool CompareTag (string tag) => this.tag == tag;

		public void SetActive (bool value)
		{
			if (value == activeSelf) return;
			var before = transform.Walk ().Where (t => t.gameObject.activeInHierarchy).ToList ();
			activeSelf = value;
			if (!value) {
				foreach (var t in before) foreach (var c in t.gameObject.components.ToList ()) Engine.Deactivate (c);
			} else if (!Engine.building) {
				foreach (var t in transform.Walk ().Where (t => t.gameObject.activeInHierarchy).ToList ())
					foreach (var c in t.gameObject.components.ToList ()) Engine.Activate (c);
			}
		}

		/// <summary>
		/// A name that no script defines is ignored silently; Unity's default SendMessage logs an
		/// error when nothing receives it.
		/// </summary>
		public void SendMessage (string methodName)
		{
			foreach (var c in components.OfType<MonoBehaviour> ().ToList ()) Engine.Send (c, methodName);
		}

		/// <summary>
		/// Matches the whole name only; Unity also accepts a path with slashes.
		/// </summary>
		public static GameObject Find (string name) => Engine.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T> ();
		public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T> ();
		public T GetComponentInParent<T> () => gameObject.GetComponentInParent<T> ();
		public bool CompareTag (string tag) => gameObject.CompareTag (tag);
		public void SendMessage (string methodName) { gameObject.SendMessage (methodName); }
	}

	public class Transform : Component
	{
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent { get { return m_parent; } set { SetParent (value); } }
		public int childCount => children.Count;
		public Transform GetChild (int i) => children [i];

		/// <summary>
		/// Keeps localPosition, so the world position moves with the new parent, where Unity's
		/// SetParent keeps the world position by default.
		/// </summary>
		public void SetParent (Transform p)
		{
			m_parent?.children.Remove (this);
			m_parent = p;
			p?.children.Add (this);
		}

		public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale (m_parent.lossyScale, localScale);
		/// <summary>
		/// Parent rotation is ignored in both directions: world position is the parent's position
		/// plus its lossy scale times the local position, so a parent at (10, 0) scaled 2 with
		/// local (1, 1) gives (12, 2), and Unity would rotate that offset too.
		/// </summary>
		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale (m_parent.lossyScale, localPosition); }
			set {
				if (m_parent == null) { localPosition = value; return; }
				var s = m_parent.lossyScale;
				var d = value - m_parent.position;
				localPosition = new Vector3 (d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}
		public Quaternion localRotation {
			get { return Quaternion.Euler (localEulerAngles); }
			set { localEulerAngles = value.eulerAngles; }
		}

		internal IEnumerable<Transform> Ancestors ()
		{
			for (var t = this; t != null; t = t.parent) yield return t;
		}

		internal IEnumerable<Transform> Walk ()
		{
			yield return this;
			foreach (var c in children.ToList ())
				foreach (var t in c.Walk ()) yield return t;
		}
	}

	/// <summary>anchoredPosition is read as the local x and y.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta, anchorMin, anchorMax;
		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3 (value.x, value.y, localPosition.z); }
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && Engine.awoken.Contains (this))
					Engine.Send (this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Starts even on an inactive object, where Unity refuses and logs an error.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine) => Engine.StartCoroutine (this, routine);
		public void StopCoroutine (Coroutine routine) { if (routine != null) Engine.StopCoroutine (routine); }
		public void StopAllCoroutines () { Engine.StopCoroutines (this); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal object wait;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime (float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile (Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate ();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public int sortingOrder;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture (int width, int height, int depth) { this.width = width; this.height = height; }
		public void DiscardContents () { }
	}

	public enum TextureFormat { RGB24, RGBA32 }

	/// <summary>Pixels are kept as RGB bytes; nothing is drawn, so a read gives black.</summary>
	public class Texture2D : Texture
	{
		readonly byte[] pixels;
		public Texture2D (int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}
		public void ReadPixels (Rect source, int destX, int destY) { }
		public void Apply () { }

		/// <summary>A valid 8-bit RGB PNG: stored (uncompressed) deflate blocks inside zlib.</summary>
		public byte[] EncodeToPNG ()
		{
			var raw = new MemoryStream ();
			for (int y = 0; y < height; y++) {
				raw.WriteByte (0);
				raw.Write (pixels, y * width * 3, width * 3);
			}
			var data = raw.ToArray ();
			var z = new MemoryStream ();
			using (var zs = new System.IO.Compression.ZLibStream (z, System.IO.Compression.CompressionLevel.Optimal, true)) zs.Write (data, 0, data.Length);
			var png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BigEndian (ihdr, 0, (uint)width);
			BigEndian (ihdr, 4, (uint)height);
			ihdr [8] = 8; ihdr [9] = 2;
			Chunk (png, "IHDR", ihdr);
			Chunk (png, "IDAT", z.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		static void BigEndian (byte[] b, int at, uint v) { b [at] = (byte)(v >> 24); b [at + 1] = (byte)(v >> 16); b [at + 2] = (byte)(v >> 8); b [at + 3] = (byte)v; }

		static void Chunk (Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian (head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head [4 + i] = (byte)type [i];
			s.Write (head, 0, 8);
			s.Write (data, 0, data.Length);
			uint crc = 0xffffffff;
			foreach (var b in head.Skip (4).Concat (data)) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			var c = new byte[4];
			BigEndian (c, 0, ~crc);
			s.Write (c, 0, 4);
		}
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		/// <summary>
		/// Does not check enabled, unlike Unity, which returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera> ().FirstOrDefault (c => c.CompareTag ("MainCamera"));
		/// <summary>Draws nothing.</summary>
		public void Render () { }
	}

	/// <summary>Plays for main.duration seconds of game time; nothing is drawn.</summary>
	public class ParticleSystem : Component
	{
		internal float duration = 5f, maxParticles = 1000, started = float.MinValue;
		internal float flipU;
		public struct MainModule
		{
			internal ParticleSystem ps;
			public int maxParticles { get { return (int)ps.maxParticles; } set { ps.maxParticles = value; } }
		}
		public struct TextureSheetAnimationModule
		{
			internal ParticleSystem ps;
			public float flipU { get { return ps.flipU; } set { ps.flipU = value; } }
		}
		public MainModule main => new MainModule { ps = this };
		public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { ps = this };
		public bool isPlaying => Time.time < started + duration;
		public bool isEmitting => isPlaying;
		public void Play () { started = Time.time; }
		public void Clear () { }
	}

	public class ParticleSystemRenderer : Renderer { }

	public enum WrapMode { Once, Loop }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	/// <summary>A clip's length, looping, events and the "m_IsActive" curves of its children.</summary>
	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		public bool isLooping => wrapMode == WrapMode.Loop;
		public AnimationEvent[] events = new AnimationEvent[0];
		internal readonly List<KeyValuePair<string, AnimationCurve>> activeCurves = new List<KeyValuePair<string, AnimationCurve>> ();
		public void AddEvent (AnimationEvent evt) { events = events.Append (evt).ToArray (); }
		public void SetCurve (string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (propertyName == "m_IsActive") activeCurves.Add (new KeyValuePair<string, AnimationCurve> (relativePath, curve));
		}
	}

	public static class Animator
	{
		/// <summary>
		/// Gives different numbers from Unity's hash, so compare its values only with others made
		/// here.
		/// </summary>
		public static int StringToHash (string name) => name.Aggregate (17, (h, ch) => h * 31 + ch);
	}

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType;
		public Vector2 velocity;
		public float gravityScale = 1f;
		internal Vector2? target;
		public Vector2 position => transform.position;
		public void MovePosition (Vector2 position) { target = position; }
		/// <summary>
		/// There is no mass: every body acts as if its mass were 1, where Unity divides the force
		/// by the mass.
		/// </summary>
		public void AddForce (Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity = velocity + force * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D> ();
		internal virtual Vector2 size => Vector2.zero;
		internal Rect bounds {
			get {
				var s = transform.lossyScale;
				var c = transform.position + Vector3.Scale (s, offset);
				float w = size.x * Math.Abs (s.x), h = size.y * Math.Abs (s.y);
				return new Rect (c.x - w / 2, c.y - h / 2, w, h);
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 m_Size = new Vector2 (1, 1);
		internal override Vector2 size => m_Size;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject => collider.gameObject;
	}

	/// <summary>Dynamic bodies fall and stop on static colliders; triggers report the colliders they
	/// begin to overlap; kinematic bodies go where MovePosition puts them. No rotation.</summary>
	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2 (0, -9.81f);
		internal static readonly HashSet<int> ignored = new HashSet<int> ();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)> (), triggers = new HashSet<(Collider2D, Collider2D)> ();

		public static void IgnoreLayerCollision (int layer1, int layer2, bool ignore = true)
		{
			int key = Math.Min (layer1, layer2) * 32 + Math.Max (layer1, layer2);
			if (ignore) ignored.Add (key); else ignored.Remove (key);
		}
		static bool Collide (Collider2D a, Collider2D b) => !ignored.Contains (Math.Min (a.gameObject.layer, b.gameObject.layer) * 32 + Math.Max (a.gameObject.layer, b.gameObject.layer));
		static bool Overlap (Rect a, Rect b) => a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;

		internal static void Reset () { contacts.Clear (); triggers.Clear (); ignored.Clear (); }

		/// <summary>
		/// Runs once per frame with the frame's deltaTime rather than on Unity's fixed timestep; a
		/// body is pushed up out of a solid only while falling, and nothing pushes bodies out
		/// sideways.
		/// </summary>
		internal static void Step (float dt)
		{
			var colliders = Object.FindObjectsOfType<Collider2D> ().Where (c => c.enabled).ToList ();
			var bodies = Object.FindObjectsOfType<Rigidbody2D> ().ToList ();
			var solids = colliders.Where (c => !c.isTrigger && c.attachedRigidbody == null).ToList ();
			var newContacts = new HashSet<(Collider2D, Collider2D)> ();
			foreach (var body in bodies) {
				if (body.target.HasValue) {
					body.transform.position = new Vector3 (body.target.Value.x, body.target.Value.y, body.transform.position.z);
					body.target = null;
				}
				if (body.bodyType != RigidbodyType2D.Dynamic) continue;
				body.velocity = body.velocity + gravity * body.gravityScale * dt;
				body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
				foreach (var mine in colliders.Where (c => !c.isTrigger && c.attachedRigidbody == body)) {
					foreach (var solid in solids.Where (s => Collide (mine, s))) {
						Rect a = mine.bounds, b = solid.bounds;
						if (!Overlap (a, b)) continue;
						if (body.velocity.y <= 0 && a.y < b.y + b.height) {
							body.transform.position = body.transform.position + new Vector3 (0, b.y + b.height - a.y);
							body.velocity = Vector2.zero;
						}
						newContacts.Add ((mine, solid));
					}
				}
			}
			// Only the moving body's object gets OnCollisionEnter2D, not the solid's; no Stay or
			// Exit message is sent, unlike Unity.
			foreach (var pair in newContacts.Except (contacts).ToList ())
				if (pair.Item1) Engine.Send (pair.Item1.attachedRigidbody.gameObject, "OnCollisionEnter2D", new Collision2D { collider = pair.Item2 });
			contacts = newContacts;

			var newTriggers = new HashSet<(Collider2D, Collider2D)> ();
			foreach (var t in colliders.Where (c => c.isTrigger))
				foreach (var o in colliders)
					if (o != t && (t.attachedRigidbody == null || o.attachedRigidbody != t.attachedRigidbody) && Collide (t, o) && Overlap (t.bounds, o.bounds))
						newTriggers.Add ((t, o));
			// Only Enter is sent; Unity also sends OnTriggerStay2D and OnTriggerExit2D.
			foreach (var pair in newTriggers.Except (triggers).ToList ()) {
				if (pair.Item1) Engine.Send (pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
				if (pair.Item2) Engine.Send (pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
			}
			triggers = newTriggers;
		}
	}

	/// <summary>
	/// The host's side of the engine: scenes registered by build index, the frame loop, input and a
	/// fresh start. Messages are called by name as Unity does; an exception in one is printed and
	/// counted in Errors, and the frame goes on.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly HashSet<Component> awoken = new HashSet<Component> ();
		static readonly HashSet<Component> started = new HashSet<Component> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly Dictionary<int, Action> builders = new Dictionary<int, Action> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		internal static readonly List<Scene> loaded = new List<Scene> ();
		static readonly List<Action> pendingOps = new List<Action> ();
		internal static int sceneForNewObjects;
		internal static bool building;

		public static int Errors;
		public static bool QuitRequested;
		/// <summary>The device's settings, kept across a fresh start: its advertising ID and whether it allows ad tracking.</summary>
		public static string AdvertisingId = "38400000-8cf0-11bd-b23e-10b96e4ef00d";
		public static bool TrackingEnabled = true;
		public const float FrameTime = 1f / 60f;

		public static IEnumerable<GameObject> Objects => objects.Where (o => !o.destroyed);

		/// <summary>Destroys everything and starts afresh with the given data folder and a fixed seed.</summary>
		public static void Reset (string dataPath, int seed = 1)
		{
			foreach (var go in objects.ToList ()) if (go.transform.parent == null) DestroyObject (go);
			objects.Clear (); awoken.Clear (); started.Clear (); coroutines.Clear (); builders.Clear (); loaded.Clear (); pendingOps.Clear ();
			Time.time = Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1;
			Input.down.Clear (); Input.pending.Clear ();
			Errors = 0; QuitRequested = false;
			Application.persistentDataPath = dataPath;
			Directory.CreateDirectory (dataPath);
			PlayerPrefs.Load ();
			Random.InitState (seed);
			Physics2D.Reset ();
			SceneManager.Reset ();
			DG.Tweening.DOTween.Reset ();
			DarkTonic.MasterAudio.MasterAudio.Reset ();
			InControl.InputManager.Reset ();
			Lean.Localization.LeanLocalization.Reset ();
			CloudOnce.Cloud.Reset ();
			UnityEngine.Advertisements.Advertisements.Reset ();
			UnityEngine.EventSystems.EventSystem.current = null;
			RemoteSettings.Reset ();
		}

		public static void RegisterScene (int buildIndex, Action build) { builders [buildIndex] = build; }
		internal static int SceneCount => builders.Count;

		/// <summary>Loads build scene 0 as Unity does at launch.</summary>
		public static void Boot () { Load (0); }

		public static void PressKey (KeyCode key) { Input.pending.Add (key); }

		/// <summary>Runs the given seconds of frames.</summary>
		public static void Run (float seconds)
		{
			for (int i = 0, n = Mathf.RoundToInt (seconds / FrameTime); i < n && !QuitRequested; i++) Step ();
		}

		/// <summary>
		/// Sends only Start and Update; FixedUpdate and LateUpdate, which Unity also calls, are
		/// never sent, and coroutines waiting on WaitForFixedUpdate resume once per frame.
		/// </summary>
		public static void Step ()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.realtimeSinceStartup += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.down = new HashSet<KeyCode> (Input.pending);
			Input.pending.Clear ();
			InControl.InputManager.NextFrame ();
			var ops = pendingOps.ToList ();
			pendingOps.Clear ();
			foreach (var op in ops) op ();
			var live = Behaviours ().ToList ();
			foreach (var b in live) {
				if (!started.Contains (b) && Live (b)) {
					started.Add (b);
					Send (b, "Start");
				}
			}
			if (Time.deltaTime > 0f) {
				Physics2D.Step (Time.deltaTime);
				RunCoroutines (true);
			}
			foreach (var b in live) if (started.Contains (b) && Live (b)) Send (b, "Update");
			RunCoroutines (false);
			DG.Tweening.DOTween.Step (Time.deltaTime, Time.unscaledDeltaTime);
		}

		static IEnumerable<Behaviour> Behaviours () => objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Behaviour> ());
		static bool Live (Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		internal static IEnumerable<Component> ActiveComponents (Type type) => objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).Where (type.IsInstanceOfType);

		/// <summary>Sends a message to every MonoBehaviour of every active object, as OnApplicationPause is.</summary>
		public static void Broadcast (string message, params object[] args)
		{
			foreach (var b in Behaviours ().OfType<MonoBehaviour> ().ToList ()) if (Live (b)) Send (b, message, args);
		}

		/// <summary>Pointer down, up and click on an object, as a tap on it gives.</summary>
		public static void Click (GameObject go)
		{
			var data = new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current);
			foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerDownHandler> ()) Guard (() => h.OnPointerDown (data));
			foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerUpHandler> ()) Guard (() => h.OnPointerUp (data));
			foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerClickHandler> ()) Guard (() => h.OnPointerClick (data));
		}

		static void Guard (Action a)
		{
			try { a (); } catch (Exception e) { Report (e); }
		}

		static void Report (Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Errors++;
			Console.WriteLine ("Exception: " + e);
		}

		internal static void Send (GameObject go, string message, params object[] args)
		{
			foreach (var c in go.components.OfType<MonoBehaviour> ().ToList ()) if (Live (c)) Send (c, message, args);
		}

		internal static void Send (Component c, string message, params object[] args)
		{
			var key = (c.GetType (), message);
			if (!methods.TryGetValue (key, out var m)) {
				for (var t = c.GetType (); t != null && m == null; t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault (x => x.Name == message && x.GetParameters ().Length <= args.Length);
				methods [key] = m;
			}
			if (m == null) return;
			try {
				var result = m.Invoke (c, args.Take (m.GetParameters ().Length).ToArray ());
				if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine (mb, e);
			} catch (Exception e) {
				Report (e);
			}
		}

		internal static void Activate (Component c)
		{
			if (!(c is Behaviour b)) return;
			if (awoken.Add (c)) Send (c, "Awake");
			if (b.enabled && !c.destroyed) Send (c, "OnEnable");
		}

		internal static void Deactivate (Component c)
		{
			if (c is MonoBehaviour mb) StopCoroutines (mb);
			if (c is Behaviour b && b.enabled && awoken.Contains (c)) Send (c, "OnDisable");
		}

		internal static void DestroyObject (GameObject go)
		{
			foreach (var t in go.transform.Walk ().Reverse ().ToList ()) {
				var o = t.gameObject;
				foreach (var c in o.components.ToList ()) {
					if (o.activeInHierarchy) Deactivate (c);
					if (awoken.Contains (c)) Send (c, "OnDestroy");
					c.destroyed = true;
					awoken.Remove (c);
					started.Remove (c);
				}
				o.destroyed = true;
				objects.Remove (o);
			}
			go.transform.SetParent (null);
		}

		internal static void DestroyComponent (Component c)
		{
			if (c.gameObject.activeInHierarchy) Deactivate (c);
			c.destroyed = true;
			c.gameObject.components.Remove (c);
		}

		/// <summary>As Unity's serializer does, serialized event fields and arrays are never null.</summary>
		internal static void FillSerialized (Component c)
		{
			foreach (var f in SerializedFields (c.GetType ())) {
				if (f.GetValue (c) != null) continue;
				if (typeof (UnityEventBase).IsAssignableFrom (f.FieldType)) f.SetValue (c, Activator.CreateInstance (f.FieldType));
				else if (f.FieldType.IsArray) f.SetValue (c, Array.CreateInstance (f.FieldType.GetElementType (), 0));
			}
		}

		static IEnumerable<FieldInfo> SerializedFields (Type type)
		{
			for (var t = type; t != typeof (Component) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined (typeof (SerializeField))) && !f.IsDefined (typeof (NonSerializedAttribute))) yield return f;
		}

		/// <summary>
		/// Instantiate: clones the hierarchy with the serialized fields of its components, pointing
		/// references inside it (and persistent listeners of its events) at the clones.
		/// </summary>
		internal static Object Clone (Object original, Transform parent)
		{
			var source = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object> ();
			var wasBuilding = building;
			building = true;
			var root = CloneTree (source.transform, parent, map);
			foreach (var pair in map.ToList ()) {
				// Transforms are skipped here, and CloneTree copies only their position, scale and
				// rotation, so a RectTransform's sizeDelta and anchors start at zero in the clone,
				// unlike Unity.
				if (!(pair.Key is Component from) || from is Transform) continue;
				foreach (var f in SerializedFields (from.GetType ())) f.SetValue (pair.Value, Remap (f.GetValue (from), map));
			}
			building = wasBuilding;
			if (!building && root.gameObject.activeInHierarchy)
				foreach (var t in root.Walk ().Where (t => t.gameObject.activeInHierarchy).ToList ())
					foreach (var c in t.gameObject.components.ToList ()) Activate (c);
			return original is Component ? map [original] : root.gameObject;
		}

		static Transform CloneTree (Transform from, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject (from.gameObject.name) { layer = from.gameObject.layer, tag = from.gameObject.tag };
			if (!from.gameObject.activeSelf) go.SetActive (false);
			map [from.gameObject] = go;
			map [from] = go.transform;
			go.transform.SetParent (parent);
			go.transform.localPosition = from.localPosition;
			go.transform.localScale = from.localScale;
			go.transform.localEulerAngles = from.localEulerAngles;
			foreach (var c in from.gameObject.components.Where (c => !(c is Transform))) map [c] = go.AddComponent (c.GetType ());
			foreach (var child in from.children.ToList ()) CloneTree (child, go.transform, map);
			return go.transform;
		}

		static object Remap (object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue (o, out var to) ? to : o;
			if (value is Array a && typeof (Object).IsAssignableFrom (a.GetType ().GetElementType ())) {
				var copy = (Array)a.Clone ();
				for (int i = 0; i < copy.Length; i++) copy.SetValue (Remap (copy.GetValue (i), map), i);
				return copy;
			}
			if (value is UnityEventBase e) return e.CloneFor (map);
			// Any other value, including arrays of non-Object elements, lists and instances of
			// serializable classes, goes to the clone by reference and stays shared with the
			// original, where Unity's Instantiate gives the clone its own copies.
			return value;
		}

		// Coroutines: run to their first yield at once, then resume in the phase their yield asks for.
		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push (routine);
			coroutines.Add (co);
			Advance (co);
			return co;
		}

		internal static void StopCoroutine (Coroutine co) { co.done = true; coroutines.Remove (co); }
		internal static void StopCoroutines (MonoBehaviour owner)
		{
			foreach (var co in coroutines.Where (c => c.owner == (object)owner).ToList ()) StopCoroutine (co);
		}

		static void RunCoroutines (bool fixedPhase)
		{
			foreach (var co in coroutines.ToList ()) {
				if (co.done) continue;
				var w = co.wait;
				bool ready = w is WaitForFixedUpdate ? fixedPhase
					: !fixedPhase && (w is WaitForSeconds ? Time.time >= co.resumeAt
						: w is CustomYieldInstruction cy ? !cy.keepWaiting
						: w is Coroutine c ? c.done
						: w is AsyncOperation op ? op.isDone
						: co.yieldFrame < Time.frameCount);
				if (ready) Advance (co);
			}
		}

		static void Advance (Coroutine co)
		{
			try {
				while (co.stack.Count > 0) {
					var top = co.stack.Peek ();
					if (!top.MoveNext ()) {
						co.stack.Pop ();
						continue;
					}
					var cur = top.Current;
					if (cur is IEnumerator nested) {
						co.stack.Push (nested);
						continue;
					}
					co.wait = cur;
					co.yieldFrame = Time.frameCount;
					if (cur is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
					return;
				}
			} catch (Exception e) {
				Report (e);
			}
			StopCoroutine (co);
		}

		// Scenes: a load or unload happens over the next frame.
		internal static AsyncOperation Load (int buildIndex, bool additive = false)
		{
			var op = new AsyncOperation ();
			pendingOps.Add (() => {
				if (!additive) foreach (var s in loaded.ToList ()) UnloadNow (s.buildIndex);
				var scene = new Scene (buildIndex);
				loaded.Add (scene);
				sceneForNewObjects = buildIndex;
				building = true;
				var before = objects.Count;
				try { builders [buildIndex] (); } finally { building = false; sceneForNewObjects = loaded [0].buildIndex; }
				foreach (var go in objects.Skip (before).ToList ())
					if (go.activeInHierarchy) foreach (var c in go.components.ToList ()) if (!awoken.Contains (c)) Activate (c);
				op.progress = 1f;
				op.isDone = true;
				SceneManager.RaiseLoaded (scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			});
			return op;
		}

		internal static AsyncOperation Unload (int buildIndex)
		{
			var op = new AsyncOperation ();
			pendingOps.Add (() => {
				UnloadNow (buildIndex);
				op.progress = 1f;
				op.isDone = true;
			});
			return op;
		}

		static void UnloadNow (int buildIndex)
		{
			foreach (var go in objects.Where (o => o.transform.parent == null && o.scene == buildIndex).ToList ()) DestroyObject (go);
			loaded.RemoveAll (s => s.buildIndex == buildIndex);
		}
	}

}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public int buildIndex { get; }
		public Scene (int buildIndex) { this.buildIndex = buildIndex; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCount => Engine.loaded.Count;
		public static int sceneCountInBuildSettings => Engine.SceneCount;
		public static Scene GetSceneAt (int index) => Engine.loaded [index];
		public static AsyncOperation LoadSceneAsync (int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.Load (sceneBuildIndex, mode == LoadSceneMode.Additive);
		public static AsyncOperation UnloadSceneAsync (int sceneBuildIndex) => Engine.Unload (sceneBuildIndex);
		internal static void RaiseLoaded (Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke (scene, mode); }
		internal static void Reset () { sceneLoaded = null; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);
	public delegate void UnityAction<T0, T1> (T0 arg0, T1 arg1);

	/// <summary>Runtime listeners, and persistent ones (an object and a method name, as the inspector
	/// stores them) that are called with the event's arguments when the method takes them.</summary>
	public abstract class UnityEventBase
	{
		readonly List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>> ();
		protected readonly List<Delegate> listeners = new List<Delegate> ();

		public void AddPersistentListener (Object target, string methodName) { persistent.Add (new KeyValuePair<Object, string> (target, methodName)); }

		protected void Fire (object[] args)
		{
			foreach (var p in persistent.ToList ()) {
				if (!p.Key) continue;
				var m = p.Key.GetType ().GetMethods ().Where (x => x.Name == p.Value).OrderByDescending (x => x.GetParameters ().Length).First (x => x.GetParameters ().Length <= args.Length);
				m.Invoke (p.Key, args.Take (m.GetParameters ().Length).ToArray ());
			}
			foreach (var l in listeners.ToList ()) l.DynamicInvoke (args);
		}

		internal UnityEventBase CloneFor (Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance (GetType ());
			foreach (var p in persistent) copy.persistent.Add (new KeyValuePair<Object, string> (map.TryGetValue (p.Key, out var to) ? to : p.Key, p.Value));
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void Invoke () { Fire (new object[0]); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener (UnityAction<T0> call) { listeners.Add (call); }
		public void Invoke (T0 arg0) { Fire (new object[] { arg0 }); }
	}

	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener (UnityAction<T0, T1> call) { listeners.Add (call); }
		public void Invoke (T0 arg0, T1 arg1) { Fire (new object[] { arg0, arg1 }); }
	}
}
