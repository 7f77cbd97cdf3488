// Stand-in for the Facebook Android plug-in (FacebookAndroid, FacebookManager): the sign-in service can't be had here, so posting reports a failure.
using System;

public static class FacebookAndroid
{
	public static void init(string appId) { }

	public static void showPostMessageDialogWithOptions(string link, string linkName, string picture, string caption)
	{
		FacebookManager.Engine_RaiseDialogFailed("not available here");
	}
}

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action dialogCompletedEvent;
	public static event Action dialogDidNotCompleteEvent;
	public static event Action<string> dialogFailedEvent;

	internal static void Engine_RaiseDialogFailed(string error) { if (dialogFailedEvent != null) dialogFailedEvent(error); }
}
