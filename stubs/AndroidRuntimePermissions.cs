// Stand-in for Android Runtime Permissions (an OS prompt): every permission is granted.
public static class AndroidRuntimePermissions
{
	public enum Permission { Denied, Granted, ShouldAsk }
	public static Permission RequestPermission (string permission) => Permission.Granted;
}
