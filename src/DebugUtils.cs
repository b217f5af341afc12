// Class: DebugUtils
//
// Debug log lines tagged with the developer they are meant for.
//
public static class DebugUtils
{
	public enum Type
	{
		ANDY,
		RYAN,
		CLIFF,
	}

	public static void Log(Type type, string message)
	{
		GARLETORDebug.Log("[" + type + "] " + message);
	}
}
