using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Makes HTTP calls (GET, or POST when there is a body) off the main thread and answers on it through the callback:
/// the response as text or bytes, and 0 or an error code.
/// </summary>
public class WWWCallHelper : Singleton<WWWCallHelper>
{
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
        public int statusCode;
    }

    HttpClient _client;

    public static void ResetStaticVariables()
    {
        Singleton<WWWCallHelper>.SingletonResetStaticVariables();
    }

    public void Initialize()
    {
        if (_client == null)
        {
            _client = new HttpClient();
            _client.Timeout = Timeout.InfiniteTimeSpan;
        }
    }

    public ProgressStatus Call(string url, byte[] postData, CallResponse callback, FileType fileType, float timeout = 30f)
    {
        Initialize();

        ProgressStatus status = new ProgressStatus();
        status.url = url;
        StartCoroutine(Run(status, postData, callback, fileType, timeout));
        return status;
    }

    IEnumerator Run(ProgressStatus status, byte[] postData, CallResponse callback, FileType fileType, float timeout)
    {
        CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0f ? timeout : 30f));
        Task<HttpResponseMessage> request;
        try
        {
            request = postData == null
                ? _client.GetAsync(status.url, cancel.Token)
                : _client.PostAsync(status.url, new ByteArrayContent(postData), cancel.Token);
        }
        catch (Exception e)
        {
            Finish(status, callback, null, e.Message, ERROR_FAILED);
            yield break;
        }

        while (!request.IsCompleted)
        {
            yield return null;
        }

        if (request.IsCanceled || request.IsFaulted)
        {
            bool timedOut = cancel.IsCancellationRequested;
            string message = timedOut ? "timeout" : request.Exception.GetBaseException().Message;
            Finish(status, callback, null, message, timedOut ? ERROR_TIMEOUT : ERROR_FAILED);
            yield break;
        }

        HttpResponseMessage response = request.Result;
        status.statusCode = (int)response.StatusCode;
        Task<byte[]> body = response.Content.ReadAsByteArrayAsync();
        while (!body.IsCompleted)
        {
            yield return null;
        }

        byte[] bytes = body.IsFaulted || body.IsCanceled ? new byte[0] : body.Result;
        object result = fileType == FileType.text ? (object)Encoding.UTF8.GetString(bytes) : bytes;

        if (!response.IsSuccessStatusCode)
        {
            Finish(status, callback, result, "HTTP " + status.statusCode, status.statusCode);
            yield break;
        }
        Finish(status, callback, result, null, ERROR_NONE);
    }

    static void Finish(ProgressStatus status, CallResponse callback, object result, string error, int code)
    {
        status.isDone = true;
        status.error = error;
        if (callback != null)
        {
            callback(result, code);
        }
    }
}
