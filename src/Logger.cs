/// <summary>
/// Sends messages to the Unity console: Debug and Info both go to Debug.Log, the Format variants
/// build the text with string.Format first, and Warning and Error use LogWarning and LogError.
/// </summary>
public static class Logger
{
    public static void Debug(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void DebugFormat(string format, params object[] args)
    {
        UnityEngine.Debug.Log(string.Format(format, args));
    }

    public static void Info(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void InfoFormat(string format, params object[] args)
    {
        UnityEngine.Debug.Log(string.Format(format, args));
    }

    public static void Warning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void Error(string message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
