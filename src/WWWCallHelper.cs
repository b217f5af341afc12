/*
 * Each Call starts a coroutine and at once returns a ProgressStatus that the coroutine keeps
 * updating. The request is a GET without a body and a POST with one. Each request ends in Finish,
 * which marks the status done and then calls the callback with a result and one of the ERROR
 * codes. The result is null on failure or timeout, and text or bytes on success, depending on
 * fileType.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Makes HTTP calls with Unity's WWW (GET, or POST when there is a body) and answers through the callback: the
/// response as text or bytes, and 0 or an error code.
/// </summary>
public class WWWCallHelper : Singleton<WWWCallHelper>
{
    /// <summary>
    /// These codes are the callback's second argument; only ERROR_NONE comes with a result.
    /// </summary>
    public const int ERROR_NONE = 0;
    public const int ERROR_FAILED = 1;
    public const int ERROR_TIMEOUT = 2;

    public delegate void CallResponse(object resp, int error);

    public enum FileType
    {
        text,
        binary
    }

    public class ProgressStatus
    {
        public string url;
        public bool isDone;
        public string error;
        public float progress;
    }

    bool _initialized;

    public static void ResetStaticVariables()
    {
        Singleton<WWWCallHelper>.SingletonResetStaticVariables();
    }

    public void Initialize()
    {
        _initialized = true;
    }

    public ProgressStatus Call(string url, byte[] postData, CallResponse callback, FileType fileType, float timeout = 30f)
    {
        if (!_initialized)
        {
            Initialize();
        }

        ProgressStatus status = new ProgressStatus();
        status.url = url;
        // A timeout of 0 or less falls back to 30 seconds.
        StartCoroutine(Run(status, postData, callback, fileType, timeout > 0f ? timeout : 30f));
        return status;
    }

    IEnumerator Run(ProgressStatus status, byte[] postData, CallResponse callback, FileType fileType, float timeout)
    {
        // The using block disposes the request on every exit, including the early yield breaks.
        using (WWW www = postData == null ? new WWW(status.url) : new WWW(status.url, postData))
        {
            float started = Time.realtimeSinceStartup;
            while (!www.isDone)
            {
                status.progress = www.progress;
                // The time is measured in real time, so a paused or slowed timeScale does not
                // delay the timeout. A timeout gives a null result, ERROR_TIMEOUT and the error
                // "timeout".
                if (Time.realtimeSinceStartup - started > timeout)
                {
                    Finish(status, callback, null, "timeout", ERROR_TIMEOUT);
                    yield break;
                }
                yield return null;
            }

            // An error string takes precedence, so a failed request never delivers text or bytes.
            if (!string.IsNullOrEmpty(www.error))
            {
                Finish(status, callback, null, www.error, ERROR_FAILED);
                yield break;
            }

            object result = fileType == FileType.text ? (object)www.text : www.bytes;
            Finish(status, callback, result, null, ERROR_NONE);
        }
    }

    static void Finish(ProgressStatus status, CallResponse callback, object result, string error, int code)
    {
        // The status is completed before the callback runs, so the callback sees isDone set,
        // progress at 1 and the error.
        status.isDone = true;
        status.progress = 1f;
        status.error = error;
        if (callback != null)
        {
            callback(result, code);
        }
    }
}
