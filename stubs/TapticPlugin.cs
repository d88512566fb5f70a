// Stand-in for the iOS Taptic plug-in (a device): prints the impact it would play.
using System;

namespace TapticPlugin
{
	public enum ImpactFeedback { Light, Midium, Heavy }

	public static class TapticManager
	{
		public static void Impact (ImpactFeedback feedback) { Console.WriteLine ("[Taptic] impact " + feedback); }
	}
}
