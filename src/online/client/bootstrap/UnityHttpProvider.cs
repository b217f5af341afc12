/*
 * Sends HTTP calls through one shared HttpClient on background tasks and queues each outcome as a
 * callback tagged with the generation it was sent in. DispatchCompleted, called from Update and
 * from ServiceRequest.MoveNext, runs the queued callbacks on the calling thread, so request
 * handlers never run on the background task. ResetStaticVariables bumps the generation and empties
 * the queue, after which callbacks of calls sent earlier are dropped when they arrive. Calls that
 * end without a response reach the failure callback with status 0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace online.client.bootstrap
{
	/// <summary>
	/// The IHttpProvider of the game: sends each call on a background task and hands its outcome
	/// to the callbacks on the game's thread, from Update (or from a request's coroutine polling).
	/// </summary>
	public class UnityHttpProvider : MonoBehaviour, IHttpProvider
	{
		public const float DefaultTimeout = 120f;

		private static readonly ConcurrentQueue<KeyValuePair<int, Action>> completed = new ConcurrentQueue<KeyValuePair<int, Action>>();
		/// <summary>
		/// One client serves all calls, with proxies and redirects off; its own timeout is infinite
		/// because each call cancels itself after its timeout. With redirects off, a 3xx response
		/// takes the failure path.
		/// </summary>
		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false })
		{
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};
		/// <summary>
		/// Tags each queued callback with the generation it was sent in; ResetStaticVariables
		/// increments it.
		/// </summary>
		private static int generation;

		public static void ResetStaticVariables()
		{
			Interlocked.Increment(ref generation);
			KeyValuePair<int, Action> ignored;
			// Drops callbacks already queued; calls still in flight are skipped later by the
			// generation check.
			while (completed.TryDequeue(out ignored))
			{
			}
		}

		/// <summary>
		/// Runs the callbacks of the calls that have finished, on the calling thread.
		/// </summary>
		public static void DispatchCompleted()
		{
			KeyValuePair<int, Action> item;
			while (completed.TryDequeue(out item))
			{
				// Callbacks from before a reset are discarded without running.
				if (item.Key != generation)
				{
					continue;
				}
				// A throwing callback is logged and the rest of the queue still runs.
				try
				{
					item.Value();
				}
				catch (Exception e)
				{
					Debug.LogError("UnityHttpProvider: callback failed: " + e);
				}
			}
		}

		private void Update()
		{
			DispatchCompleted();
		}

		public void Get(string url, NameValueCollection headers, string contentType,
		                OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
		{
			Send(new HttpRequestMessage(HttpMethod.Get, url), headers, onCallSuccess, onCallFailure, DefaultTimeout);
		}

		public void Post(string url, NameValueCollection headers, string contentType, string postBody,
		                 OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure, float timeout)
		{
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url);
			message.Content = new StringContent(postBody ?? string.Empty, Encoding.UTF8);
			// An empty content type falls back to application/json.
			message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(string.IsNullOrEmpty(contentType) ? "application/json" : contentType);
			Send(message, headers, onCallSuccess, onCallFailure, timeout);
		}

		public void Delete(string url, NameValueCollection headers, string contentType,
		                   OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
		{
			Send(new HttpRequestMessage(HttpMethod.Delete, url), headers, onCallSuccess, onCallFailure, DefaultTimeout);
		}

		public void PostMultipartFormData(string url, NameValueCollection headers, NameValueCollection formData, MultipartFileUpload[] fileUploads,
		                                  OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
		{
			MultipartFormDataContent content = new MultipartFormDataContent();
			if (formData != null)
			{
				foreach (string key in formData.AllKeys)
				{
					// Each form field becomes a UTF-8 string part; a null value is sent as empty.
					content.Add(new StringContent(formData[key] ?? string.Empty, Encoding.UTF8), key);
				}
			}
			if (fileUploads != null)
			{
				foreach (MultipartFileUpload upload in fileUploads)
				{
					ByteArrayContent file = new ByteArrayContent(upload.data ?? new byte[0]);
					// A missing file content type, field name or file name falls back to
					// application/octet-stream and "file".
					file.Headers.ContentType = MediaTypeHeaderValue.Parse(string.IsNullOrEmpty(upload.contentType) ? "application/octet-stream" : upload.contentType);
					content.Add(file, upload.fieldName ?? "file", upload.fileName ?? "file");
				}
			}
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url);
			message.Content = content;
			Send(message, headers, onCallSuccess, onCallFailure, DefaultTimeout);
		}

		private static void Send(HttpRequestMessage message, NameValueCollection headers,
		                         OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure, float timeout)
		{
			// Captured before the task starts, so a reset during the call marks its outcome stale.
			int sentIn = generation;
			if (headers != null)
			{
				foreach (string name in headers.AllKeys)
				{
					// Content-Type belongs to the content's headers, not the message's, so it is
					// skipped here; the body sets its own.
					if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					message.Headers.TryAddWithoutValidation(name, headers[name]);
				}
			}
			Task.Run(async () =>
			{
				try
				{
					// A timeout of zero or less uses the default of 120 seconds.
					using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultTimeout)))
					using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token).ConfigureAwait(false))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						// Headers are merged case-insensitively with repeated values joined by
						// commas; content headers come second and overwrite message headers of the
						// same name.
						Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
						{
							responseHeaders[header.Key] = string.Join(",", header.Value);
						}
						foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
						{
							responseHeaders[header.Key] = string.Join(",", header.Value);
						}
						int status = (int)response.StatusCode;
						// Only 2xx statuses reach the success callback; any other status passes
						// along with the body text to the failure callback.
						if (response.IsSuccessStatusCode)
						{
							Enqueue(sentIn, () =>
							{
								if (onCallSuccess != null)
								{
									onCallSuccess(responseHeaders, body);
								}
							});
						}
						else
						{
							Enqueue(sentIn, () => Fail(onCallFailure, responseHeaders, status, Encoding.UTF8.GetString(body)));
						}
					}
				}
				catch (OperationCanceledException)
				{
					// A cancelled send is reported as a timeout with status 0.
					Enqueue(sentIn, () => Fail(onCallFailure, null, 0, "Timed out: " + message.RequestUri));
				}
				catch (Exception e)
				{
					// Any other error, such as a failed connection, is reported with status 0 and
					// the exception message.
					Enqueue(sentIn, () => Fail(onCallFailure, null, 0, e.Message));
				}
				finally
				{
					// The message and its content are disposed whatever the outcome.
					message.Dispose();
				}
			});
		}

		private static void Fail(OnHttpCallFailure onCallFailure, Dictionary<string, string> headers, int status, string body)
		{
			if (onCallFailure != null)
			{
				// Null headers become an empty dictionary, so failure callbacks always get a
				// non-null one.
				onCallFailure(headers ?? new Dictionary<string, string>(), status, body);
			}
		}

		private static void Enqueue(int sentIn, Action callback)
		{
			completed.Enqueue(new KeyValuePair<int, Action>(sentIn, callback));
		}
	}
}
