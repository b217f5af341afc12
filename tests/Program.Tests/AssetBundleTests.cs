/*
 * Tests of asset bundle download and caching, and of the boot steps that build the
 * scriptable-object databases from a manifest. Packed builds the payload a CDN would send for a
 * bundle, optionally corrupted; Cdn serves scripted payloads per path from an HttpListener on a
 * free local port and records every path requested; Download runs the preloader's
 * ImmediateDownloadBundles coroutine by calling MoveNext directly until it ends or 30 seconds
 * pass. AssetBundleManager, GARLETORNativeHelpers, AssetsDictionary and the databases are static
 * singletons, so each test resets them before it starts and again in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using blackcomb.common.services.hash;
using JalleMex;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// Asset bundle download as the preloader runs it: AssetBundleManager fetches each bundle from a CDN on 127.0.0.1,
	// checks its header checksum and its blocks' hashes, and writes it to the cache.
	public class AssetBundleTests
	{
		// The bundle as the CDN sends it: format, sizes, one hash a block, the header's checksum, then the bundle.
		static byte[] Packed(byte[] bundle, bool spoilHeader, bool spoilBlock)
		{
			// Header layout: the format byte, then the bundle length twice as 4-byte ints in the
			// machine's byte order, then one 8-byte hash per block.
			List<byte> header = new List<byte> { AssetBundleManager.BUNDLE_FORMAT_UNCOMPRESSED };
			header.AddRange(BitConverter.GetBytes(bundle.Length));
			header.AddRange(BitConverter.GetBytes(bundle.Length));
			// Each block covers BLOCK_HASH_BLOCKSIZE bytes except the last, which is shorter: a
			// bundle of BLOCK_HASH_BLOCKSIZE + 1000 bytes gets two hashes, the second over 1000
			// bytes.
			for (int at = 0; at < bundle.Length; at += AssetBundleManager.BLOCK_HASH_BLOCKSIZE)
			{
				int length = Math.Min(AssetBundleManager.BLOCK_HASH_BLOCKSIZE, bundle.Length - at);
				header.AddRange(BitConverter.GetBytes(BlackcombXxHashEx.Hash(bundle, at, length)));
			}
			// The checksum covers the header bytes only; spoilHeader adds 1 to it, so the header
			// no longer matches its own checksum.
			ulong checksum = BlackcombXxHashEx.Hash(header.ToArray(), 0, header.Count) + (spoilHeader ? 1UL : 0UL);
			List<byte> packed = new List<byte>(header);
			packed.AddRange(BitConverter.GetBytes(checksum));
			// Cloned so the caller's array stays intact for later comparison with the cached file;
			// spoilBlock flips every bit of the last byte after the hashes were taken, so only the
			// last block's hash fails.
			byte[] body = (byte[])bundle.Clone();
			if (spoilBlock)
			{
				body[body.Length - 1] ^= 0xff;
			}
			packed.AddRange(body);
			return packed.ToArray();
		}

		// Each request of a path gets the next of its answers, the last one again once they run out.
		static HttpListener Cdn(int port, Dictionary<string, byte[][]> files, List<string> asked)
		{
			// Requests are served on a background task until the listener stops; GetContext then
			// throws and the task returns.
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					string path = context.Request.Url.AbsolutePath;
					int times;
					// The path is counted inside the same lock as the add, so times includes this
					// request: the first request of a path gets answers[0].
					lock (asked)
					{
						asked.Add(path);
						times = asked.Count(p => p == path);
					}
					byte[][] answers;
					// With two answers, requests 1 and 2 get answers[0] and answers[1], and
					// request 3 gets answers[1] again; an unknown path gets 404 with an empty
					// body.
					byte[] file = files.TryGetValue(path, out answers) ? answers[Math.Min(times, answers.Length) - 1] : null;
					context.Response.StatusCode = file != null ? 200 : 404;
					file = file ?? new byte[0];
					context.Response.ContentLength64 = file.Length;
					context.Response.OutputStream.Write(file, 0, file.Length);
					context.Response.Close();
				}
			});
			return listener;
		}

		static bool Download(string[] urls, List<BundleElement> bundles)
		{
			bool failed = false;
			// The failure callback is the only thing that makes this return false.
			IEnumerator run = new AssetBundlePreloader().ImmediateDownloadBundles(bundles, urls, () => failed = true);
			DateTime giveUp = DateTime.UtcNow.AddSeconds(30);
			// The coroutine is pumped directly, without frame steps, sleeping 5 ms between calls.
			while (run.MoveNext() && DateTime.UtcNow < giveUp)
			{
				Thread.Sleep(5);
			}
			return !failed;
		}

		[Fact]
		public void BundleCorruptedOnTheWayIsFetchedAgainThenWrittenToTheCacheAndNotFetchedAgain()
		{
			FrameLoop.Reset();
			AssetBundleManager.Destroy();
			GARLETORNativeHelpers.ResetStaticVariables();
			// A fresh GARLETORNativeHelpers object is made after its statics are reset, so the
			// manager starts from one new helper instance.
			new GameObject("GARLETORNativeHelpers").AddComponent<GARLETORNativeHelpers>();
			// BLOCK_HASH_BLOCKSIZE + 1000 bytes, so there are two blocks with a short last one; i
			// * 7 is truncated to a byte.
			byte[] bundle = Enumerable.Range(0, AssetBundleManager.BLOCK_HASH_BLOCKSIZE + 1000).Select(i => (byte)(i * 7)).ToArray();
			int port = OnlineSession.FreePort();
			List<string> asked = new List<string>();
			// The first fetch of this path gets a copy whose last byte is flipped; every later
			// fetch gets the good copy.
			HttpListener cdn = Cdn(port, new Dictionary<string, byte[][]> { { "/bundles/aa11/v5", new[] { Packed(bundle, false, true), Packed(bundle, false, false) } } }, asked);
			try
			{
				string[] urls = { "http://127.0.0.1:" + port + "/bundles" };
				AssetBundleManager manager = AssetBundleManager.Instance;
				manager.Initialize(urls);
				// The cache is kept from run to run: an earlier run's copy of the bundle goes first.
				if (Directory.Exists(Path.GetDirectoryName(manager.GetBundlePath("aa11"))))
				{
					Directory.Delete(Path.GetDirectoryName(manager.GetBundlePath("aa11")), true);
				}
				// The sha1 is the part of the URL path after the base, so this element is fetched
				// from /bundles/aa11/v5.
				List<BundleElement> bundles = new List<BundleElement> { new BundleElement { name = "ui", sha1 = "aa11", size = "1" } };

				Assert.True(Download(urls, bundles));
				Assert.False(manager.DidFail());
				// The cached file must hold the bundle alone, without the header, hashes or
				// checksum that came with it.
				Assert.Equal(bundle, File.ReadAllBytes(manager.GetBundlePath("aa11")));
				// A finished download touches the cached bundles; the bundle stays as it came.
				manager.TouchBundles();
				Assert.Equal(bundle, File.ReadAllBytes(manager.GetBundlePath("aa11")));

				// The next start initializes the manager again and finds the bundle in its cache.
				manager.Initialize(urls);
				Assert.True(Download(urls, bundles));
				// Exactly two requests: the corrupt copy and its refetch. The second Download
				// asked for nothing, although the CDN would have served the good copy again, so
				// the bundle came from the cache.
				Assert.Equal(new[] { "/bundles/aa11/v5", "/bundles/aa11/v5" }, asked);
			}
			finally
			{
				cdn.Stop();
				AssetBundleManager.Destroy();
				GARLETORNativeHelpers.ResetStaticVariables();
			}
		}

		[Fact]
		public void BundleWithABadHeaderChecksumOrACorruptBlockFailsAfterItsRetriesAndLeavesNothingCached()
		{
			FrameLoop.Reset();
			AssetBundleManager.Destroy();
			GARLETORNativeHelpers.ResetStaticVariables();
			new GameObject("GARLETORNativeHelpers").AddComponent<GARLETORNativeHelpers>();
			byte[] bundle = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
			int port = OnlineSession.FreePort();
			List<string> asked = new List<string>();
			// Each path has a single answer, so every retry gets the same bad payload: one with a
			// wrong header checksum, one with a wrong block hash.
			HttpListener cdn = Cdn(port, new Dictionary<string, byte[][]>
			{
				{ "/b/head/v5", new[] { Packed(bundle, true, false) } },
				{ "/b/block/v5", new[] { Packed(bundle, false, true) } }
			}, asked);
			try
			{
				// The manifest the preloader reads when it works out what is missing: the onboarding bundles and these two.
				List<string> names = (List<string>)typeof(AssetBundlePreloader).GetField("onboardingBundles",
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
				// Every bundle in the manifest uses its name as its sha1, so "head" and "block"
				// are fetched from /b/head/v5 and /b/block/v5.
				AssetsDictionary.Create("<Manifest>" + string.Concat(names.Concat(new[] { "head", "block" })
					.Select(n => "<Bundle name=\"" + n + "\" sha1=\"" + n + "\" size=\"1000\"/>")) + "</Manifest>");
				string[] urls = { "http://127.0.0.1:" + port + "/b" };
				AssetBundleManager manager = AssetBundleManager.Instance;
				manager.Initialize(urls);

				foreach (string sha in new[] { "head", "block" })
				{
					// Clears the failure state between the two bundles, so the second failure is
					// not just left over from the first.
					manager.ResetDownloadState();
					Assert.False(Download(urls, new List<BundleElement> { new BundleElement { name = sha, sha1 = sha, size = "1" } }));
					Assert.True(manager.DidFail());
					Assert.False(manager.DidFailOutOfDiskSpace());
					Assert.False(manager.IsBundleCached(sha));
					// Neither the bundle nor the bundle.ts file may be in the bundle's folder
					// after a failed download.
					Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(manager.GetBundlePath(sha)), "bundle.ts")));
				}
				// Three fetches of each path: the test expects that many attempts per bad bundle
				// before the download gives up.
				Assert.Equal(3, asked.Count(p => p == "/b/head/v5"));
				Assert.Equal(3, asked.Count(p => p == "/b/block/v5"));
			}
			finally
			{
				cdn.Stop();
				AssetBundleManager.Destroy();
				GARLETORNativeHelpers.ResetStaticVariables();
				AssetsDictionary.ResetStaticVariables();
			}
		}

		// The boot's preload of the scriptable objects ends where the bundles' folder holds none or one of them.
		[Fact]
		public void ScriptableObjectPreloadEndsWithNoneOrOneScriptableObject()
		{
			FrameLoop.Reset();
			Lornetro.BlackLoadingAirLocks.ResetStaticVariables();
			Lornetro.BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
			try
			{
				// First a bundle with no assets, then one with a single ScriptableObjects asset;
				// the database statics are reset before each build.
				foreach (string assets in new[] { "", "<Asset path=\"Assets/ScriptableObjects/Heal.asset\"/>" })
				{
					AssetsDictionary.Create("<Manifest><Bundle name=\"data\" sha1=\"data\" size=\"1\">" + assets + "</Bundle></Manifest>");
					Lornetro.ScriptableObjectDatabase.ResetStaticVariables();
					Lornetro.ScriptableObjectDatabase.RegisterForPreloading(true);
					IEnumerator build = Lornetro.ScriptableObjectDatabase.Instance.BuildDatabase();
					int frames = 0;
					// MoveNext is called at most 99 times; if the build has not finished by then,
					// frames reaches 100 and the assert fails, naming the manifest's assets.
					while (build.MoveNext() && ++frames < 100)
					{
					}
					Assert.True(frames < 100, assets);
				}
			}
			finally
			{
				AssetsDictionary.ResetStaticVariables();
				Lornetro.ScriptableObjectDatabase.ResetStaticVariables();
			}
		}

		// A tunable scriptable object of the bundles' folder, registered as the boot does it, is found by its id and by the
		// name of its asset file, capitals and all.
		[Fact]
		public void TunableScriptableObjectIsFoundByTheNameOfItsAssetFile()
		{
			FrameLoop.Reset();
			Lornetro.BlackLoadingAirLocks.ResetStaticVariables();
			Lornetro.BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
			Lornetro.SimDataManager data = StandInServer.ServerData.Load();
			EB_Template_DamageWithEffects damage = ScriptableObject.CreateInstance<EB_Template_DamageWithEffects>();
			damage.SetTunableObject(data.GetTunableObjectOfType(Lornetro.SimDataTypes.Effects, 20000001));
			try
			{
				// The manifest lists one asset, Eff_Damage.asset, in the data bundle, as the boot
				// would read it.
				AssetsDictionary.Create("<Manifest><Bundle name=\"data\" sha1=\"data\" size=\"1\"><Asset path=\"Assets/ScriptableObjects/Eff_Damage.asset\"/></Bundle></Manifest>");
				Lornetro.ScriptableObjectDatabase.ResetStaticVariables();
				Lornetro.ScriptableObjectDatabase.RegisterForPreloading(true);
				IEnumerator build = Lornetro.ScriptableObjectDatabase.Instance.BuildDatabase();
				// This build runs with no step limit, to its end.
				while (build.MoveNext())
				{
				}
				Lornetro.TunableScriptableObjectDatabase tunables = Lornetro.TunableScriptableObjectDatabase.Instance;
				// The manifest is registered before the object, as the boot does it.
				tunables.RegisterScriptableObjectManifest(Lornetro.ScriptableObjectDatabase.Instance, data);
				tunables.RegisterScriptableObject(damage);

				Assert.Same(damage, tunables.GetTunableObjectBySID(20000001));
				// Found by "Eff_Damage", the asset file's name without folder or extension, with
				// its capitals kept.
				Assert.Same(damage, tunables.GetTunableObjectByName("Eff_Damage"));
			}
			finally
			{
				AssetsDictionary.ResetStaticVariables();
				Lornetro.ScriptableObjectDatabase.ResetStaticVariables();
				Lornetro.TunableScriptableObjectDatabase.ResetStaticVariables();
			}
		}
	}
}
