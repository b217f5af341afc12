namespace GARLETOR
{
    /// <summary>
    /// Traces of the engine code, written to Unity's console.
    /// </summary>
    public static class DebugLog
    {
        public static void TraceWarning(string message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }
}
