// Plain stand-in for the Facebook SDK's request and feed dialogs: it prints the dialog a player
// would see and keeps its callback until the player closes it.
public delegate void FacebookDelegate(string result);

public static class FB
{
	public static string dialog;
	private static FacebookDelegate callback;

	public static void AppRequest(string message, FacebookDelegate callback) { Open("Invite friends: " + message, callback); }

	public static void Feed(string linkDescription, FacebookDelegate callback) { Open("Share: " + linkDescription, callback); }

	private static void Open(string text, FacebookDelegate onClose)
	{
		dialog = text;
		callback = onClose;
		System.Console.WriteLine("[Facebook] " + text);
	}

	/// <summary>The player closes the open dialog, if any.</summary>
	public static void Close()
	{
		FacebookDelegate onClose = callback;
		dialog = null;
		callback = null;
		if (onClose != null) onClose("closed");
	}
}
