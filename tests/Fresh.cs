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

	protected Fresh ()
	{
		Engine.Reset (Data);
		foreach (var type in typeof (GameManager).Assembly.GetTypes ().Where (t => t.Namespace == null && t.TypeInitializer != null)) {
			foreach (var f in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where (f => !f.IsLiteral && !f.IsInitOnly))
				f.SetValue (null, f.FieldType.IsValueType ? Activator.CreateInstance (f.FieldType) : null);
			type.TypeInitializer.Invoke (null, null);
		}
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

	protected static T Find<T> (string name) where T : Component => Engine.Objects.First (o => o.name == name).GetComponent<T> ();

	public void Dispose ()
	{
		Engine.Reset (Data);
		Directory.Delete (Data, true);
	}
}
