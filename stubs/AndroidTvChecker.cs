// Stand-in for the Android TV / Fire TV check (a device query): false unless the host sets isTv.
public static class AndroidTvChecker
{
	public static bool isTv;
	public static bool IsAndroidOrFireTv () => isTv;
}
