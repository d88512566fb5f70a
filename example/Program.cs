using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the engine would and plays the player's part: one command a line on stdin
/// (see the README). The data folder is the first argument, "save" by default; a second argument
/// "tv" starts on a TV.
/// </summary>
public static class Program
{
	public static void Main (string[] args)
	{
		AndroidTvChecker.isTv = args.Length > 1 && args [1] == "tv";
		Start (args.Length > 0 ? args [0] : "save");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			Execute (line);
		}
	}

	/// <summary>A fresh engine on the data folder, the scenes registered and scene 0 booted.</summary>
	public static void Start (string dataPath)
	{
		Engine.Reset (Path.GetFullPath (dataPath));
		// The network time asks a web server on this machine (none by default, so the local clock answers).
		DateTimeNist.server = "http://127.0.0.1:8080/";
		Scenes.Register ();
		Engine.Boot ();
		Engine.Step ();
		RemoteSettings.ForceUpdate ();
	}

	public static void Execute (string line)
	{
		var words = line.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		switch (words [0]) {
		case "wait":
			Engine.Run (float.Parse (words [1], CultureInfo.InvariantCulture));
			break;
		case "press":
			InputManager.Press (d => words [1] == "Left" ? d.DPadLeft : words [1] == "Right" ? d.DPadRight : words [1] == "Special" ? d.Action1 : d.Command);
			Engine.Step ();
			break;
		case "key":
			Engine.PressKey ((KeyCode)Enum.Parse (typeof (KeyCode), words [1]));
			Engine.Step ();
			break;
		case "click":
			var target = Engine.Objects.FirstOrDefault (o => o.name == words [1] && o.activeInHierarchy);
			if (target == null) Console.WriteLine ("no active object " + words [1]);
			else Engine.Click (target);
			break;
		case "call":
			Call (words [1], words [2], words.Skip (3).ToArray ());
			break;
		case "attach":
			InputManager.Attach ();
			Engine.Step ();
			break;
		case "detach":
			InputManager.Detach ();
			Engine.Step ();
			break;
		case "background":
		case "foreground":
			Engine.Broadcast ("OnApplicationPause", words [0] == "background");
			Engine.Step ();
			break;
		case "screen":
			Screen ();
			break;
		case "quit":
			Engine.QuitRequested = true;
			break;
		default:
			Console.WriteLine ("unknown command " + words [0]);
			break;
		}
	}

	/// <summary>
	/// A public method, property or field of the scene's component of that type (or a static one):
	/// a method is called with the arguments, a property or field is set when one is given, else read.
	/// </summary>
	public static object Call (string typeName, string member, params string[] args)
	{
		var type = new[] { typeof (GameManager).Assembly, typeof (Engine).Assembly }.SelectMany (a => a.GetTypes ()).FirstOrDefault (t => t.Name == typeName);
		if (type == null) { Console.WriteLine ("no type " + typeName); return null; }
		var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
		var target = Engine.Objects.Where (o => o.activeInHierarchy).SelectMany (o => o.GetComponents<Component> ()).FirstOrDefault (type.IsInstanceOfType);
		object result = null;
		var method = type.GetMethods (flags).FirstOrDefault (m => m.Name == member && m.GetParameters ().Count (p => !p.IsOptional) <= args.Length && args.Length <= m.GetParameters ().Length);
		var property = type.GetProperty (member, flags);
		var field = type.GetField (member, flags);
		bool isStatic = method?.IsStatic ?? property?.GetMethod.IsStatic ?? field?.IsStatic ?? false;
		if (!isStatic && target == null) { Console.WriteLine ("no active " + typeName); return null; }
		var instance = isStatic ? null : target;
		if (method != null) {
			var ps = method.GetParameters ();
			result = method.Invoke (instance, ps.Select ((p, i) => i < args.Length ? Convert (args [i], p.ParameterType) : p.DefaultValue).ToArray ());
		} else if (property != null) {
			if (args.Length > 0) property.SetValue (instance, Convert (args [0], property.PropertyType));
			result = property.GetValue (instance);
		} else if (field != null) {
			if (args.Length > 0) field.SetValue (instance, Convert (args [0], field.FieldType));
			result = field.GetValue (instance);
		} else {
			Console.WriteLine ("no member " + member);
			return null;
		}
		if (method == null || method.ReturnType != typeof (void)) Console.WriteLine (typeName + "." + member + " = " + result);
		return result;
	}

	static object Convert (string text, Type type) => type.IsEnum ? Enum.Parse (type, text) : System.Convert.ChangeType (text, type, CultureInfo.InvariantCulture);

	/// <summary>Every active Text and CanvasGroup that no CanvasGroup hides (alpha 0).</summary>
	static void Screen ()
	{
		foreach (var o in Engine.Objects.Where (o => o.activeInHierarchy && o.GetComponentsInParent<CanvasGroup> ().All (g => g.alpha > 0f))) {
			var text = o.GetComponent<Text> ();
			if (text != null && text.enabled && text.text != string.Empty) Console.WriteLine ("  text  " + o.name + ": " + text.text);
			var group = o.GetComponent<CanvasGroup> ();
			if (group != null) Console.WriteLine ("  group " + o.name + " alpha " + group.alpha.ToString ("0.##", CultureInfo.InvariantCulture));
		}
	}
}
