using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, an empty data folder and the game's statics at their start values.</summary>
public abstract class Fresh : IDisposable
{
	protected readonly string Data = Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N"));

	/// <summary>The game's static fields as their initializers left them, read before any test ran.</summary>
	static readonly (FieldInfo field, object value)[] statics = typeof (GameManager).Assembly.GetTypes ()
		.Where (t => t.Namespace == null && !t.IsGenericTypeDefinition)
		.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where (f => !f.IsLiteral && !f.IsInitOnly)
		.Select (f => (f, f.GetValue (null))).ToArray ();

	protected Fresh ()
	{
		Engine.Reset (Data);
		foreach (var (field, value) in statics) field.SetValue (null, value);
		AndroidTvChecker.isTv = false;
		Engine.TrackingEnabled = true;
		UnityEngine.Advertisements.Advertisements.SkipVideos = false;
		UnityEngine.Screen.width = 1920;
		UnityEngine.Screen.height = 1080;
	}

	/// <summary>Starts the example on this test's data folder and runs the boot to the home menu.</summary>
	protected string Boot (float seconds = 4f)
	{
		return Capture (() => {
			Program.Start (Data);
			Engine.Run (seconds);
		});
	}

	/// <summary>Runs example commands and returns what they printed.</summary>
	protected string Run (params string[] commands)
	{
		return Capture (() => { foreach (var c in commands) Program.Execute (c); });
	}

	protected static string Capture (Action action)
	{
		var previous = Console.Out;
		var output = new StringWriter ();
		Console.SetOut (output);
		try { action (); } finally { Console.SetOut (previous); }
		return output.ToString ();
	}

	/// <summary>Boots, opens every level and loads the given one.</summary>
	protected string Level (int level)
	{
		Boot ();
		return Run ("call SceneLoader unlockScene 1", "call SceneLoader unlockScene 2", "call SceneLoader SceneSet " + level, "wait 2");
	}

	/// <summary>Loads the level and starts a round.</summary>
	protected string Play (int level) => Level (level) + Run ("click StartButton", "wait 0.5");

	protected static T Find<T> (string name) where T : Component => Engine.Objects.First (o => o.name == name).GetComponent<T> ();

	public void Dispose ()
	{
		Engine.Reset (Data);
		Directory.Delete (Data, true);
	}
}
