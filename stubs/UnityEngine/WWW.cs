// Stand-in for Unity's UnityEngine.WWW: an HTTP request run in the background; only 127.0.0.1/localhost (and file://) are reached, any other host answers with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		readonly object gate = new object();
		bool finished;
		byte[] body = new byte[0];
		string failure;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Run(url, postData, headers));
		}

		public string url { get; private set; }

		public bool isDone
		{
			get
			{
				lock (gate)
					return finished;
			}
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public float progress
		{
			// This stub jumps from 0 to 1 when the request ends, unlike Unity, which reports
			// partial progress while the download runs.
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get
			{
				lock (gate)
					return failure;
			}
		}

		public byte[] bytes
		{
			get
			{
				lock (gate)
					return body;
			}
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Dictionary<string, string> responseHeaders
		{
			get
			{
				lock (gate)
					return headers;
			}
		}

		static bool Loopback(Uri uri)
		{
			if (uri.IsLoopback)
				return true;
			IPAddress ip;
			return IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip);
		}

		async Task Run(string address, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			byte[] result = new byte[0];
			string err = null;
			Dictionary<string, string> received = new Dictionary<string, string>();
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					result = File.ReadAllBytes(uri.LocalPath);
				}
				else if (!Loopback(uri))
				{
					err = "Couldn't resolve host " + uri.Host + " (the stand-in reaches only localhost)";
				}
				else
				{
					HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
					if (postData != null)
						request.Content = new ByteArrayContent(postData);
					if (requestHeaders != null)
					{
						foreach (KeyValuePair<string, string> h in requestHeaders)
						{
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
					{
						result = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						received["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers)
							received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (var h in response.Content.Headers)
							received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						if (!response.IsSuccessStatusCode)
							err = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			lock (gate)
			{
				body = result;
				failure = err;
				headers = received;
				finished = true;
			}
		}

		/// <summary>
		/// This does nothing here, unlike Unity's Dispose, which aborts a request still running and
		/// frees it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
