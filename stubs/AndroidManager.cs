// Stand-in for the Android native helper (a device): prints the haptic feedback it would give and
// answers that this device has none.
using System;

public static class AndroidManager
{
	public static bool HapticFeedback ()
	{
		Console.WriteLine ("[Android] haptic feedback");
		return false;
	}
}
