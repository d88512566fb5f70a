// Stand-in for InControl, the input plug-in: one active device (the touch controls, or a controller
// the host attaches) whose controls the host presses for one frame; nothing reads real hardware.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum InputDeviceClass { Unknown, Controller }

	public class InputControl
	{
		internal bool pressed;
		public bool WasPressed => pressed;
	}

	public class InputDevice
	{
		public string Name;
		public InputDeviceClass DeviceClass;
		public readonly InputControl DPadLeft = new InputControl (), DPadRight = new InputControl (), Action1 = new InputControl (), Command = new InputControl ();
		public bool CommandWasPressed => Command.WasPressed;
		internal IEnumerable<InputControl> Controls => new[] { DPadLeft, DPadRight, Action1, Command };
	}

	/// <summary>A game controller (the host's "attach").</summary>
	public class UnityInputDevice : InputDevice
	{
		public UnityInputDevice () { Name = "Controller"; DeviceClass = InputDeviceClass.Controller; }
	}

	public static class InputManager
	{
		static readonly List<InputDevice> devices = new List<InputDevice> ();
		static readonly List<InputControl> pending = new List<InputControl> ();
		public static event Action<InputDevice> OnDeviceDetached;
		public static IList<InputDevice> Devices => devices.AsReadOnly ();
		public static InputDevice ActiveDevice => devices [devices.Count - 1];

		internal static void Reset ()
		{
			devices.Clear ();
			devices.Add (new InputDevice { Name = "Touch" });
			pending.Clear ();
			OnDeviceDetached = null;
			TouchManager.ControlsEnabled = true;
		}

		internal static void NextFrame ()
		{
			foreach (var d in devices) foreach (var c in d.Controls) c.pressed = false;
			foreach (var c in pending) c.pressed = true;
			pending.Clear ();
		}

		/// <summary>Presses a control of the active device for the next frame; touch controls only while enabled.</summary>
		public static void Press (Func<InputDevice, InputControl> control)
		{
			if (ActiveDevice is UnityInputDevice || TouchManager.ControlsEnabled) pending.Add (control (ActiveDevice));
		}

		public static void Attach () { devices.Add (new UnityInputDevice ()); }

		public static void Detach ()
		{
			if (devices.Count < 2) return;
			var device = ActiveDevice;
			devices.Remove (device);
			OnDeviceDetached?.Invoke (device);
		}
	}

	public static class TouchManager
	{
		public static bool ControlsEnabled = true;
	}

	public class TouchSprite
	{
		public Vector2 Size;
	}

	public class TouchButtonControl : MonoBehaviour
	{
		public Vector2 Offset;
		public TouchSprite button = new TouchSprite ();
	}
}
