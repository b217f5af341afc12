/*
 * Sends log messages to Unity's console, optionally prefixed with the system in brackets, and
 * joins strings through a single shared builder that ResetStaticVariables replaces.
 */
using System.Text;

/// <summary>
/// The game's log: messages go to Unity's console.
/// </summary>
public static class GARLETORDebug
{
    static StringBuilder s_Builder = new StringBuilder();

    public static void ResetStaticVariables()
    {
        s_Builder = new StringBuilder();
    }

    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Log(object message, GARLETORSystem system)
    {
        UnityEngine.Debug.Log("[" + system + "] " + message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    /// <summary>
    /// Joins the parts into one string.
    /// </summary>
    public static string Concatenate(params string[] parts)
    {
        // Emptying the shared builder first keeps text from earlier calls out of the result; null
        // or empty parts give an empty string.
        s_Builder.Length = 0;
        if (parts != null)
        {
            foreach (string part in parts)
            {
                s_Builder.Append(part);
            }
        }
        return s_Builder.ToString();
    }
}
