/*
 * Locates, checks, caches and loads the asset-bundle manifest XML that
 * `JalleMex.AssetsDictionary.Create` is built from. Both the instance `Download` coroutine and the
 * static `LoadManifest(URL, ...)` coroutine first try the per-platform, per-build file under
 * `Application.persistentDataPath`, then fall back to requesting the manifest through
 * `WWWCallHelper`, polling a flag set by its callback once per frame. Only the static path checks
 * a downloaded manifest against its embedded SHA-1 and caches it. Failures are reported through
 * the shared static `errorMessage` and an optional error callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using System.Text;
using online.common.services.photon;

public class AssetBundleManifestDownloader
{
	/// <summary>
	/// Shared by every instance and every static method, so it holds whichever failure was recorded
	/// last.
	/// </summary>
	public static string errorMessage = string.Empty;

	/// <summary>
	/// May be null; it is checked before being invoked.
	/// </summary>
	private readonly Action errorCallback;
	/// <summary>
	/// Stays null when the manifest could not be read or parsed; `Download` treats null here as
	/// failure.
	/// </summary>
	public JalleMex.ManifestElement result;
	public string error;

	public AssetBundleManifestDownloader(Action errorCallback)
	{
		this.errorCallback = errorCallback;
	}

	public IEnumerator Download()
	{
		// Falls back to `FAKE_SERVERBUILD_NUMBER` when no health check has arrived, so the cache
		// file name and URL can still be formed.
		string serverBuildNumber = (BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck == null) ? JalleMex.AssetsDictionary.FAKE_SERVERBUILD_NUMBER : BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck.serverBuildNumber.ToString();
		string platform = (Application.platform != RuntimePlatform.IPhonePlayer) ? "android" : "ios";
		string url = BlackcombOnlineManager.Instance.GetManifestDirectory() + "/" + string.Format("AssetBundlesManifest_{0}_{1}_{2}.xml", platform, JalleMex.AssetBundleManager.MANIFEST_VERSION, serverBuildNumber);
		// A cached copy skips the request entirely, and `error` then keeps whatever value it
		// already had.
		string response = ReadManifestFromLocalStorage(serverBuildNumber);
		if (response == null)
		{
			bool complete = false;
			WWWCallHelper.ProgressStatus status = Singleton<WWWCallHelper>.Instance.Call(url, (byte[])null, delegate(object resp, int err)
			{
				response = (resp as string);
				complete = true;
			}, WWWCallHelper.FileType.text, 120f);
			// Yields one frame at a time until the request callback fires, so the coroutine never
			// blocks the main thread.
			while (!complete)
			{
				yield return null;
			}
			error = status.error;
		}
		if (string.IsNullOrEmpty(error) && response != null)
		{
			try
			{
				// Both the typed result and the dictionary are built from the same culture-fixed
				// text; a parse exception clears `result` so the failure branch below runs.
				result = XMLReader.ParseXmlString<JalleMex.ManifestElement>(FixCulture(response));
				JalleMex.AssetsDictionary.Create(FixCulture(response));
			}
			catch (Exception e)
			{
				error = e.Message;
				result = null;
			}
		}
		if (result == null)
		{
			// When no error text exists, the URL is stored instead, so callers still see what
			// failed.
			errorMessage = error ?? url;
			if (errorCallback != null)
			{
				errorCallback();
			}
		}
	}

	/// <summary>
	/// Rewrites assembly-qualified type names inside the manifest when the running `TextAsset` type
	/// reports a neutral culture. Each "Culture=" becomes "Culture=neutral"; otherwise the text is
	/// returned unchanged.
	/// </summary>
	public static string FixCulture(string manifest)
	{
		string a = typeof(TextAsset).AssemblyQualifiedName;
		if (a.Contains("Culture=neutral"))
		{
			manifest = manifest.Replace("Culture=", "Culture=neutral");
		}
		return manifest;
	}

	/// <summary>
	/// Synchronously loads a cached manifest for the build number returned by `StopAllConnections`;
	/// it does nothing when no cached file is found.
	/// </summary>
	public static void LoadManifest()
	{
		string text = ReadManifestFromLocalStorage(AuthenticatePhotonClientResponse.StopAllConnections("℮℮℮℮℮℮℮℮℮℮", 8472));
		if (text != null)
		{
			JalleMex.AssetsDictionary.Create(FixCulture(text));
		}
	}

	/// <summary>
	/// Uses the cache only if it passes `validateManifest`; otherwise every stored manifest for
	/// this platform is erased before downloading. With the default `retryCount` of 10, up to 10
	/// requests are made, with a one-second wait after each failed one, including the last. A
	/// `retryCount` of 0 or less goes straight to the error branch.
	/// </summary>
	public static IEnumerator LoadManifest(string URL, Action errorCallback = null, int retryCount = 10)
	{
		string serverBuildNumber = (!GameAccountManager.Exists || BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck == null) ? AuthenticatePhotonClientResponse.StopAllConnections("⍔⍔⍔", 9082) : BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck.serverBuildNumber.ToString();
		string text = URL;
		string text2 = (Application.platform != RuntimePlatform.IPhonePlayer) ? AuthenticatePhotonClientResponse.StopAllConnections("\u164a\u164c\u164c", 7331) : AuthenticatePhotonClientResponse.StopAllConnections("⓵ⓓⓏ", 9372);
		string text3 = string.Format(AuthenticatePhotonClientResponse.StopAllConnections("╜┗╚┈╦╔╔╂╓╥╒╉╃╋╂╔╪╆╉╎╁╂╔╓╸╜┖╚╸╜┕╚╸╜└╚┉╟╊╋", 9511), text, text2, AuthenticatePhotonClientResponse.StopAllConnections("Ლ᳙", 7404), serverBuildNumber);
		string response = ReadManifestFromLocalStorage(serverBuildNumber);
		WWWCallHelper.ProgressStatus status;
		if (response != null && validateManifest(response))
		{
			JalleMex.AssetsDictionary.Create(FixCulture(response));
			yield break;
		}
		EraseManifestsFromLocalStorage();
		// Discards the rejected cached text so a stale value cannot be treated as a download.
		response = null;
		int i = 0;
		while (i < retryCount)
		{
			bool complete = false;
			status = Singleton<WWWCallHelper>.Instance.Call(text3, (byte[])null, delegate(object resp, int error)
			{
				response = (resp as string);
				complete = true;
			}, WWWCallHelper.FileType.text, 120f);
			while (!complete)
			{
				yield return null;
			}
			// A response is accepted only if it is non-null, the request reported no error, its
			// trimmed text starts and ends with the expected markers, and its digest checks out.
			// Only then is it cached and loaded.
			if (string.IsNullOrEmpty(status.error) && response != null)
			{
				string text4 = response.Trim();
				if (text4.StartsWith(AuthenticatePhotonClientResponse.StopAllConnections("ᦵᧄ᧨᧧᧠᧯᧬᧺᧽", 6537)) && text4.EndsWith(AuthenticatePhotonClientResponse.StopAllConnections("┢┱╓╿╰╷╸╻╭╪┠", 9502)) && validateManifest(response))
				{
					WriteManifestToLocalStorage(response);
					JalleMex.AssetsDictionary.Create(FixCulture(response));
					yield break;
				}
			}
			yield return new WaitForSeconds(1f);
			i++;
		}
		errorMessage = AuthenticatePhotonClientResponse.StopAllConnections("\u05d4\u05d2\u05e6\u05e5\u05c0\u05d5\u05df\u05d37?", 7201);
		if (errorCallback != null)
		{
			errorCallback();
		}
	}

	/// <summary>
	/// Writes the manifest as UTF-8 to a file named from the platform and current build number;
	/// `FileMode.Create` replaces any existing file. Returns false and records the message on any
	/// exception.
	/// </summary>
	public static bool WriteManifestToLocalStorage(string manifest)
	{
		string text = (!GameAccountManager.Exists || BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck == null) ? AuthenticatePhotonClientResponse.StopAllConnections("⊩⊩⊩", 8839) : BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck.serverBuildNumber.ToString();
		string text2 = (Application.platform != RuntimePlatform.IPhonePlayer) ? AuthenticatePhotonClientResponse.StopAllConnections("\u169c\u169e\u169e", 9269) : AuthenticatePhotonClientResponse.StopAllConnections("ᒲᒴᒨ", 5339);
		string path = string.Format(AuthenticatePhotonClientResponse.StopAllConnections("[]??u%3D'30<36,-:9%30<36&:!?", 6480), text2, AuthenticatePhotonClientResponse.StopAllConnections("⛭⚮", 9883), text);
		string path2 = Application.persistentDataPath + Path.DirectorySeparatorChar + path;
		try
		{
			using (FileStream fileStream = new FileStream(path2, FileMode.Create))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(manifest);
				fileStream.Write(bytes, 0, bytes.Length);
				fileStream.Close();
			}
		}
		catch (IOException ex)
		{
			errorMessage = ex.Message;
			Debug.LogWarning(errorMessage);
			return false;
		}
		catch (Exception ex2)
		{
			errorMessage = ex2.Message;
			Debug.LogWarning(errorMessage);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the whole file text, or null if the file is missing or any exception occurs;
	/// exceptions also set `errorMessage`. The version part of the name is the literal "v5".
	/// </summary>
	public static string ReadManifestFromLocalStorage(string serverBuildNumber)
	{
		try
		{
			string arg = (Application.platform != RuntimePlatform.IPhonePlayer) ? "android" : "ios";
			string text = string.Format("AssetBundlesManifest_{0}_{1}_{2}.xml", arg, "v5", serverBuildNumber);
			string path = Application.persistentDataPath + Path.DirectorySeparatorChar + text;
			if (File.Exists(path))
			{
				using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					if (fileStream != null)
					{
						string result;
						using (StreamReader streamReader = new StreamReader(fileStream))
						{
							result = streamReader.ReadToEnd();
							fileStream.Close();
						}
						return result;
					}
				}
			}
			return null;
		}
		catch (Exception ex)
		{
			errorMessage = ex.Message;
			Debug.LogWarning(errorMessage);
			return null;
		}
	}

	/// <summary>
	/// Deletes every file in `persistentDataPath` whose name contains the formatted platform text.
	/// An exception stops the loop and returns false, and files already deleted stay deleted.
	/// </summary>
	public static bool EraseManifestsFromLocalStorage()
	{
		try
		{
			string arg = (Application.platform != RuntimePlatform.IPhonePlayer) ? AuthenticatePhotonClientResponse.StopAllConnections("⚌⚃⚉⚟⚂⚄⚉", 9965) : AuthenticatePhotonClientResponse.StopAllConnections("⍽⍻⍧", 8980);
			string text = string.Format(AuthenticatePhotonClientResponse.StopAllConnections("[]??u%3D'30<36,-:9%30<36&:!?", 6788), arg);
			DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath);
			FileInfo[] files = directoryInfo.GetFiles();
			foreach (FileInfo fileInfo in files)
			{
				if (fileInfo.Name.Contains(text))
				{
					fileInfo.Delete();
				}
			}
		}
		catch (Exception ex)
		{
			errorMessage = ex.Message;
			Debug.LogWarning(errorMessage);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rejects text lacking the expected start and end markers, and accepts it outright if the
	/// digest marker is absent. Otherwise it reads the 40 characters after the first quote
	/// following the marker, which is the length of a SHA-1 hex string. Those characters are
	/// replaced throughout the response, the result's ASCII bytes are hashed, and the hash is
	/// compared with the stored value.
	/// </summary>
	private static bool validateManifest(string response)
	{
		string text = response.Trim();
		if (text.StartsWith(AuthenticatePhotonClientResponse.StopAllConnections("[]?", 6652)) && text.EndsWith(AuthenticatePhotonClientResponse.StopAllConnections("\u0663\u0663\u0663", 7308)))
		{
			int num = response.IndexOf(AuthenticatePhotonClientResponse.StopAllConnections("᷏᷽ᷖᷚᷕ᷒ᷝᷞ᷈᷒ᷗᷞᷨᷓᷚᶊ", 7611));
			if (num == -1)
			{
				return true;
			}
			// For example, if the marker starts at index 100 and the next quote after it is at
			// 120, the digest is read from index 121. At least 40 characters must follow there, or
			// `Substring` throws.
			int num2 = response.IndexOf('"', num + 1) + 1;
			if (num != -1 && num2 != -1)
			{
				string text2 = response.Substring(num2, 40).ToUpper();
				string text3 = response.Replace(text2, AuthenticatePhotonClientResponse.StopAllConnections("\u192b\u192d\u192d", 6721));
				SHA1Managed sHA1Managed = new SHA1Managed();
				// `BitConverter.ToString` yields pairs like "AB-CD-…"; the string returned for
				// that `StopAllConnections` call is stripped from it before the case-sensitive
				// comparison.
				string text4 = BitConverter.ToString(sHA1Managed.ComputeHash(Encoding.ASCII.GetBytes(text3))).Replace(AuthenticatePhotonClientResponse.StopAllConnections("ᠼ", 6161), string.Empty).ToUpper();
				if (!string.Equals(text2, text4, StringComparison.InvariantCulture))
				{
					TalviNia.ExceptionMonitor.Report(AuthenticatePhotonClientResponse.StopAllConnections("∂∰∰∦∷≣∮∢∭∪∥∦∰∷≣∐∋∂≲≣∵∦∱∪∥∪∠∢∷∪∬∭≣∥∢∪∯∦∧≢", 8771), 4);
					return false;
				}
				return true;
			}
		}
		return false;
	}

}
