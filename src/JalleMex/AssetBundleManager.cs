/*
 * Keeps a disk cache of asset bundles under the app's persistent data folder, downloads missing
 * bundles on background threads with per-block hash checks, and loads cached bundles into memory
 * with reference counts. StartDownloadBundles queues one Download per missing sha and starts
 * DownloadRunner on dlThread; the runner keeps up to the concurrency limit of Download threads
 * going, and each thread fetches "<baseURL>/<sha>/v5", checks the header checksum and every block
 * hash, writes the bundle file and then the marker files. IsValidBundle accepts a directory only
 * when those marker files agree with the bundle file. GetBundle opens a cached bundle once into
 * the static alreadyOpenBundles dictionary, and ManagedAssetBundle removes itself from it when its
 * count returns to zero. Initialize must run first because it sets the cache directory and base
 * URLs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using blackcomb.common.services.hash;
using System.Text;
using System.Net;
using ThreadPriority = System.Threading.ThreadPriority;

namespace JalleMex {
public class AssetBundleManager: Singleton<AssetBundleManager> {
	/// <summary>
	/// Shared state codes used by Download.status, downloadStateInternal and downloadState; code
	/// compares these numbers directly.
	/// </summary>
	public const int DOWNLOAD_NOT_STARTED = 0;
    public const int DOWNLOAD_ONGOING = 1;
	public const int DOWNLOAD_FINISHED_OK = 2;
	public const int DOWNLOAD_FAILED = 3;
	public const int DOWNLOAD_FAILED_OUT_OF_SPACE = 4;

	/// <summary>
	/// The first header byte selects the format; any other value matches neither branch in
	/// NextRetry and writes nothing in that attempt.
	/// </summary>
	public const int BUNDLE_FORMAT_UNCOMPRESSED = 0;
	public const int BUNDLE_FORMAT_BROTLI = 1;
	/// <summary>
	/// Every block of 262144 bytes on the wire has its own 8-byte hash in the header; a
	/// compressedSize of 600000 gives two full blocks plus a partial one, so three hashes.
	/// </summary>
	public const int BLOCK_HASH_BLOCKSIZE = 256 * 1024;

	public const string MANIFEST_VERSION = "v5";
	/// <summary>
	/// Last path segment of every bundle download URL.
	/// </summary>
	public const string BUNDLES_VERSION = "v5";
	/// <summary>
	/// Older cache folder that ClearOldDirectories deletes during Initialize.
	/// </summary>
	public const string ASSETBUNDLE_DIRECTORY = "ABMv2";
	public const int OUTOFDISKSPACEMB = 25;

	/// <summary>
	/// Milliseconds each download thread sleeps after writing each full block; 0 means no pause.
	/// ResetStaticVariables puts it back to 0.
	/// </summary>
	public static int slowdown = 0;

	// --------------------------------
	// Managed Asset Bundles
	// --------------------------------

	public class ManagedAssetBundle {
		/// <summary>
		/// Null in fake mode and after release; in that case assets are served through Resources
		/// instead of the bundle.
		/// </summary>
		AssetBundle bundle;
		/// <summary>
		/// Counts successful asset loads plus IncreaseRefCount calls; the step that lands on zero
		/// unloads the bundle and drops the shared dictionary entry.
		/// </summary>
		int refCount;
		string bundlesha;

		public ManagedAssetBundle(AssetBundle ab, string sha) {
			bundle = ab;
			bundlesha = sha;
		}

		public void IncreaseRefCount() {
			refCount++;
		}


		/// <summary>
		/// Only a decrement that reaches exactly zero releases anything; decrements past zero go
		/// negative with no further effect.
		/// </summary>
		public void DecreaseRefCount() {
			refCount--;
			if (refCount == 0) {
				// if loaded from resources there is no bundle object and the assets must be unloaded before unloading the bundle containing them
				if (bundle != null) {
					// Unload(true) also destroys every asset loaded from the bundle, so all
					// holders must be finished with them.
					bundle.Unload(true);
				}

				// With the entry removed, the next GetBundle for this sha loads the file from disk
				// again.
				alreadyOpenBundles.Remove(bundlesha);
				bundle = null;
			}
		}
			
		public int GetRefCount() {
			return refCount;
		}

		public string GetSha1() {
			return bundlesha;
		}

		public string GetName() {
			// Looks the name up in AssetsDictionary by sha on every call.
			return AssetsDictionary.Instance.GetBundleElementByBundleSha1(bundlesha).name; ;
		}

		/// <summary>
		/// Synchronous load; a non-null result raises refCount, so each one must be balanced by a
		/// later UnloadAsset.
		/// </summary>
		public UnityEngine.Object LoadAsset(string path) {
			if (bundle == null) {
				// if the asset is not found in the bundle it will be loaded from resources
				// this is used for downloading the bundles so that it is not needed to do a client patch

				int i = path.IndexOf(BACaseClient.ASSET_REL_PATH) + BACaseClient.ASSET_REL_PATH.Length;
				string ext = System.IO.Path.GetExtension(path);
				string resPath = path.Substring(i).Replace(ext,string.Empty);

				UnityEngine.Object asset = Resources.Load(resPath);
				if (asset != null) {
					refCount++;
				}
					
				return asset;
			}else {
				UnityEngine.Object obj = bundle.LoadAsset(path);

				if (obj != null) {
					refCount++;
				}

				return obj;
			}
		}

		/// <summary>
		/// Coroutine that yields one frame at a time until the request finishes, then calls
		/// CompletedCallback with the path and the asset, which may be null; the count rises only
		/// for a non-null asset.
		/// </summary>
		public System.Collections.IEnumerator LoadAssetAsync(string path, System.Action<string, UnityEngine.Object> CompletedCallback){
			if (bundle == null) {
				int i = path.IndexOf(BACaseClient.ASSET_REL_PATH) + BACaseClient.ASSET_REL_PATH.Length;
				string ext = System.IO.Path.GetExtension(path);
				// Unlike LoadAsset, a path with no extension keeps the whole remainder instead of
				// calling Replace.
				string resPath = string.IsNullOrEmpty(ext) ? path.Substring(i) : path.Substring(i).Replace(ext, string.Empty);

				ResourceRequest rr = Resources.LoadAsync(resPath);

				while (!rr.isDone) {
					yield return null;
				}

				if (rr.asset != null) {
					refCount++;
				}

				CompletedCallback(path, rr.asset);
			} else {
				AssetBundleRequest assetRequest = bundle.LoadAssetAsync(path);

				while (!assetRequest.isDone) {
					yield return null;
				}

				if (assetRequest.asset != null) {
					refCount++;
				}

				CompletedCallback(path, assetRequest.asset);
	
			}
		}

		/// <summary>
		/// Balances one load. When the count reaches zero in Resources mode, a non-GameObject asset
		/// is released with Resources.UnloadAsset, which accepts only individual assets and not
		/// GameObjects.
		/// </summary>
		public void UnloadAsset(string path, UnityEngine.Object asset) {
			refCount--;

			if (refCount == 0) {
				// if loaded from resources there is no bundle object and the assets must be unloaded before unloading the bundle containing them
				if (bundle != null) {
					bundle.Unload(true);
				} else {
					if (asset != null && asset as GameObject == null) {
						Resources.UnloadAsset(asset);
					}
				}

				alreadyOpenBundles.Remove(bundlesha);
				bundle = null;
			}
		}

		public TextAsset GetTextAsset(string path) {
			return LoadAsset(path) as TextAsset;
		}

		public void ForceUnload() {
			refCount = 0;
			UnloadAsset(null,null);
		}


	}
		
	/// <summary>
	/// Set by InitializeFakeBundles; afterwards downloads report success at once and bundles are
	/// created with no AssetBundle.
	/// </summary>
	private bool fakeBundles = false;

	// dictionary of ManagedAssetBundles, indexed by bundlesha
	static Dictionary<string, ManagedAssetBundle> alreadyOpenBundles = new Dictionary<string, ManagedAssetBundle>();

	/// <summary>
	/// The runner thread writes downloadStateInternal; downloadState takes its value only after
	/// DownloadRunner returns, so the public queries report ONGOING until the runner thread ends.
	/// </summary>
	private int downloadStateInternal = 0;
	private int downloadState = 0;

	/// <summary>
	/// Written by the runner thread about every 250 ms and read by other threads without locking.
	/// </summary>
	public int progressDoneFiles = 0;
	public int progressTotalFiles = 0;
	public float progressOneFile= 0;
	public int progressTotalBytes = 0;

	/// <summary>
	/// Runs DownloadRunner; dlThreadKill is set by OnDestroy and checked on each runner tick.
	/// </summary>
	private Thread dlThread;
	private bool dlThreadKill;
	private List<Download> downloads;

	/// <summary>
	/// Persistent data path plus ASSET_REL_PATH with forward slashes; each bundle lives in
	/// "&lt;directory&gt;/&lt;sha&gt;/" with the files bundle, bundle.ts, bundle.lng and timestamp.
	/// </summary>
	private string directory;

	private ThreadPriority threadPriority;

	// proxy
	private WebProxy proxy = null;
	/// <summary>
	/// The proxy is fetched on the first StartDownloadBundles and reused for all later downloads.
	/// </summary>
	private bool proxyEvaluated = false;

	/// <summary>
	/// Every Download tries these in order and wraps around to the first after the last one.
	/// </summary>
	private string[] baseURLs;
	/// <summary>
	/// Opened lazily by OpenBaseBundle and kept until OnDestroy.
	/// </summary>
	private AssetBundle baseBundle;

	// --------------------------------
	// Download class
	// --------------------------------
	class Download {
		
		/// <summary>
		/// Results of a single NextRetry attempt, which ThreadFunction maps onto the manager's
		/// state codes.
		/// </summary>
		private const int DL_OK = 0;
		private const int DL_RETRY = 1; 
		private const int DL_FAILED_NO_SPACE = 2; 
		private const int DL_FAILED_NO_RETRIES_LEFT = 3;

		public Thread thread;
		public string bundle = string.Empty;
		string bundledir = string.Empty;
		public float progress;
		/// <summary>
		/// Bytes written to disk in the current attempt; reset at the start of each retry.
		/// </summary>
		public int writtenBytes;
		public int status;

		string[] URLs;

		/// <summary>
		/// goingURL indexes URLs, and goingRetry counts full passes over all of them.
		/// </summary>
		int goingRetry;
		int goingURL;
		int retries;

		int timeout;
		int readWriteTimeout;

		WebProxy proxy;

		bool killDL = false;

		public Download(string abundle, string destinationdir,string[] aURLs, int aretries, int atimeout, int areadwritetimeout,WebProxy aproxy) {
			bundle = abundle;
			URLs = aURLs;
			retries = aretries;
			bundledir = destinationdir;
			timeout = atimeout;
			readWriteTimeout = areadwritetimeout;
			proxy = aproxy;
		}
		/// <summary>
		/// Header layout: 1 format byte, 4-byte uncompressed size, 4-byte compressed size, one
		/// 8-byte hash per block of compressed data, then an 8-byte checksum over all the preceding
		/// header bytes. Integers are decoded with BitConverter in machine byte order. The out
		/// values are filled even when the result is false.
		/// </summary>
		bool processHeader(Stream stream, out int format, out int uncompressedSize, out int compressedSize, out UInt64[] blockHashes) {
			List<byte> toChecksum = new List<byte>();
			byte[] intbuffer = new byte[4]; // length of bundle or length of block
			byte[] bhloadBuffer = new byte[8]; // blockhash

			format = stream.ReadByte();
			toChecksum.Add((byte)format);

			stream.Read(intbuffer, 0, 4);
			toChecksum.AddRange(intbuffer);
			uncompressedSize =  BitConverter.ToInt32(intbuffer, 0);

			stream.Read(intbuffer, 0, 4);
			toChecksum.AddRange(intbuffer);
			compressedSize =  BitConverter.ToInt32(intbuffer, 0);

			// Ceiling division: 524288 bytes gives 2 hashes and 524289 gives 3.
			int nbHashes = compressedSize / BLOCK_HASH_BLOCKSIZE;
			if ((compressedSize % BLOCK_HASH_BLOCKSIZE) > 0) {
				nbHashes++;
			}

			blockHashes = new UInt64[nbHashes];
			for (int i = 0; i < nbHashes; i++) {
				stream.Read(bhloadBuffer, 0, 8);
				toChecksum.AddRange(bhloadBuffer);
				blockHashes[i] = BitConverter.ToUInt64(bhloadBuffer, 0);
			}

			stream.Read(bhloadBuffer, 0, 8);
			UInt64 checksum1 = BitConverter.ToUInt64(bhloadBuffer, 0);

			// The checksum covers exactly the bytes gathered in toChecksum, which excludes the
			// trailing checksum itself.
			UInt64 checksum2 = BlackcombXxHashEx.Hash(toChecksum.ToArray(), 0, toChecksum.Count);

			return checksum2 == checksum1;
		}

		bool validBlock (byte[] readBuffer, int len, UInt64 blockHash) {
			UInt64 bh = BlackcombXxHashEx.Hash(readBuffer, 0, len);
			bool res = bh == blockHash;
			return res;
		}

		/// <summary>
		/// One attempt against URLs[goingURL]. On failure it advances the URL and retry cursor and
		/// returns DL_RETRY, or a final code when retries run out, space runs out or Stop was
		/// called.
		/// </summary>
		int NextRetry() {
			if (killDL) {
				return DL_FAILED_NO_RETRIES_LEFT;
			}

			// A retry starts its progress over from zero.
			progress = 0;
			writtenBytes = 0;
			// For example, "<baseURL>/<sha>/v5".
			string bundleurl = string.Format("{0}/{1}/{2}", URLs[goingURL], bundle, BUNDLES_VERSION);

			HttpWebRequest httpWebRequest = null;
			HttpWebResponse httpWebResponse = null;
			Stream httpStream = null;
			FileStream fileWriteUncompresedStream = null;
			BrotliStreamToDisk brotliWriteCompresedStream = null;
			bool failed = false;
			bool fsIssue = false;
			int uncompressedSize = -1;

			try {
				httpWebRequest = (HttpWebRequest)WebRequest.Create (bundleurl);
				httpWebRequest.Timeout = timeout;
				httpWebRequest.ReadWriteTimeout = readWriteTimeout;

				httpWebRequest.Proxy = proxy;

				try {
					httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse ();

					httpStream = httpWebResponse.GetResponseStream();

					int format;
					int compressedSize;
					UInt64[] blockHashes;
					bool validHeader = processHeader(httpStream, out format, out uncompressedSize, out compressedSize, out blockHashes);

					if (!validHeader) {
						failed = true;
					}

					if (format == BUNDLE_FORMAT_UNCOMPRESSED && !failed) {

						fileWriteUncompresedStream = new FileStream (bundledir+"/bundle", FileMode.Create, FileAccess.Write, FileShare.None, 128 * 1024);

						byte[] readBuffer = new byte[BLOCK_HASH_BLOCKSIZE];

						int readBufferBytesUsed = 0;
						int chunkId = 0;
						int totalBytesReadFS = 0;

						// Fills readBuffer to exactly one block before hashing, because hashes
						// cover whole 262144-byte blocks and Read may return fewer bytes. A final
						// partial block is handled when Read returns 0, so 600000 bytes are
						// checked as 262144, 262144 and 75712.
						while (true) {
							int read = httpStream.Read (readBuffer, readBufferBytesUsed, BLOCK_HASH_BLOCKSIZE - readBufferBytesUsed);

							readBufferBytesUsed += read;
							if (readBufferBytesUsed < BLOCK_HASH_BLOCKSIZE && read > 0) {
								continue;
							}
							// The stream ended exactly on a block boundary, so no leftover block
							// is left to check.
							if (read == 0 && readBufferBytesUsed == 0) {
								break; // the last block ended the bundle exactly
							}

							// Checked once per block, so Stop takes effect within one block of
							// data.
							if (killDL) {
								return DL_FAILED_NO_RETRIES_LEFT;
							}

							// If more blocks arrive than the header listed, indexing blockHashes
							// throws and the attempt counts as failed.
							bool validBlock = this.validBlock(readBuffer, readBufferBytesUsed, blockHashes[chunkId]);
							if (!validBlock) {
								TalviNia.ExceptionMonitor.Report("Block corrupted on:" + bundleurl, 4);
								// The inner catch turns this into a failed attempt, and the next
								// attempt uses the next URL.
								throw new Exception("Corrupted block");
							}
							chunkId++;

							fileWriteUncompresedStream.Write(readBuffer, 0, readBufferBytesUsed);
							totalBytesReadFS += readBufferBytesUsed;
							// Progress is the share of the header's uncompressed size written so
							// far.
							progress = (float)totalBytesReadFS / uncompressedSize;
							writtenBytes += readBufferBytesUsed;

							// A zero read with a partial block means this was the last block.
							if (read == 0) {
								// bundle downloaded
								break;
							}

							readBufferBytesUsed = 0;

							if (AssetBundleManager.slowdown != 0) {
								Thread.Sleep (AssetBundleManager.slowdown);
							}
						}

					} else if (format == BUNDLE_FORMAT_BROTLI && !failed) {
						// Progress here is measured in wire bytes against compressedSize, while
						// writtenBytes follows the bytes the stream reports as written to the file
						// system.
						int fssize = compressedSize;

						// if we getting the bundle to build a toolbelt object it is ignored in any way since the toolbelt object overrides the symlink
						// this may happen when invalidating the toolbelt object for an update of an attribute
						brotliWriteCompresedStream = new BrotliStreamToDisk(bundledir+"/bundle", 128 * 1024);

						byte[] readBuffer = new byte[BLOCK_HASH_BLOCKSIZE];

						int readBufferBytesUsed = 0;
						int chunkId = 0;
						int totalBytesReadWire = 0;
						int totalBytesReadFS = 0;
						int totalBytesLastRound = 0;

						while (true) {
							int read = httpStream.Read (readBuffer, readBufferBytesUsed, BLOCK_HASH_BLOCKSIZE - readBufferBytesUsed);

							readBufferBytesUsed += read;
							if (readBufferBytesUsed < BLOCK_HASH_BLOCKSIZE && read > 0) {
								continue;
							}
							if (read == 0 && readBufferBytesUsed == 0) {
								break; // the last block ended the bundle exactly
							}

							if (killDL) {
								return DL_FAILED_NO_RETRIES_LEFT;
							}

							bool validBlock = this.validBlock(readBuffer, readBufferBytesUsed, blockHashes[chunkId]);
							if (!validBlock) {
								TalviNia.ExceptionMonitor.Report("Block corrupted on:" + bundleurl, 4);
								throw new Exception("Corrupted block");
							}
							chunkId++;

							brotliWriteCompresedStream.Write(readBuffer, 0, readBufferBytesUsed);
							int fs = brotliWriteCompresedStream.GetFileSystemWrittenBytes();
							// Only the growth since the previous block is added, so writtenBytes
							// is not counted twice.
							int delta = fs-totalBytesLastRound;
							totalBytesLastRound = fs;
							totalBytesReadWire += readBufferBytesUsed;
							progress = (float)totalBytesReadWire / fssize;
							writtenBytes += delta;

							if (read == 0) {
								// bundle downloaded
								break;
							}

							readBufferBytesUsed = 0;

							if (AssetBundleManager.slowdown != 0) {
								Thread.Sleep (AssetBundleManager.slowdown);
							}
						}
					}

				} catch (Exception e) {
					// Out-of-space is detected from the exception text, in English ("space") or
					// Spanish ("espacio"); fsIssue ends the download without trying other URLs.
					string ee = e.ToString().ToLower();
					if (ee.Contains("space") || ee.Contains("espacio")) {
						fsIssue = true;
					}

					failed = true;
				}finally {
					// Closing can flush buffered data and hit a full disk, so close errors get the
					// same space check and also fail the attempt.
					if (fileWriteUncompresedStream != null) {
						try {
							fileWriteUncompresedStream.Close ();
							fileWriteUncompresedStream.Dispose();
						} catch (Exception e) {
							string ee = e.ToString().ToLower();

							if (ee.Contains("space") || ee.Contains("espacio")) {
								fsIssue = true;
							}

							failed = true;
						}
						fileWriteUncompresedStream = null;
					}

					if (brotliWriteCompresedStream != null) {
						try {
							brotliWriteCompresedStream.Close ();
							brotliWriteCompresedStream.Dispose();
						} catch (Exception e) {
							string ee = e.ToString().ToLower();

							if (ee.Contains("espacio") || ee.Contains("space")) {
								fsIssue = true;
							}

							failed = true;
						}
						brotliWriteCompresedStream = null;
					}

					if (httpStream != null) {
						try {
							httpStream.Close ();
							httpStream.Dispose ();
						} catch (Exception e) {
							failed = true;
						}
						httpStream = null;
					}

					if (httpWebResponse != null) {
						try {
							httpWebResponse.Close ();
						} catch (Exception e) {
							failed = true;
						}
						httpWebResponse = null;
					}
				}
			}catch (Exception e) {
				// Covers failures outside the inner try, such as WebRequest.Create rejecting the
				// URL.
				failed = true;
			}

			// validate that the bundle file right size
			if (!failed) {

				try {
					// Both formats are judged by the bundle file's length against the header's
					// uncompressed size.
					FileInfo fi = new FileInfo (bundledir + "/bundle");
					long len = fi.Length;
					if (len != uncompressedSize) {
						failed = true;
					}

				} catch (Exception e) {
					failed = true;
				}
			}

			// create bundle timestamp file
			if (!failed) {
				try {
					// The marker files are written only after the size check, so a short download
					// does not leave them behind.
					AssetBundleManager.WriteTimeStampAndLength (bundledir);
				} catch (Exception e) {
					failed = true;
				}
			}
				
			if (failed) {
				// remove failed download
				try {
					// Only the marker files are removed. The uncompressed path reopens the bundle
					// file with FileMode.Create, which truncates it.
					File.Delete (bundledir + "/timestamp");
					File.Delete (bundledir + "/bundle.ts");
					if (File.Exists (bundledir + "/bundle.lng")) {
						File.Delete (bundledir + "/bundle.lng");
					}
				} catch (Exception e) {
					if (e.ToString().ToLower().Contains ("espacio") || e.ToString().ToLower().Contains ("space")) {
						fsIssue = true;
					}
				}

				if (fsIssue) {
					return DL_FAILED_NO_SPACE;
				}

				if (killDL) {
					return DL_FAILED_NO_RETRIES_LEFT;
				}

				// With 2 URLs and 3 retries the attempts go URL0, URL1, URL0, URL1, URL0, URL1;
				// after the sixth failure goingRetry reaches 3 and the download fails for good.
				goingURL++;
				if (goingURL == URLs.Length) {
					goingRetry++;
					goingURL = 0;
				}

				if (goingRetry == retries) {
					return DL_FAILED_NO_RETRIES_LEFT;
				} else {
					return DL_RETRY;
				}
			}
			progress = 1.0f;

			return DL_OK;
		}

		/// <summary>
		/// Repeats attempts until one returns a final result, then publishes it in status, the only
		/// field the runner checks.
		/// </summary>
		void ThreadFunction() {
			while (true) {
				int res = NextRetry ();
				if (res == DL_FAILED_NO_RETRIES_LEFT) {
					status = AssetBundleManager.DOWNLOAD_FAILED;
					break;
				} else if (res == DL_FAILED_NO_SPACE) {
					status = AssetBundleManager.DOWNLOAD_FAILED_OUT_OF_SPACE;
					break;
				} else if (res == DL_OK) {
					status = AssetBundleManager.DOWNLOAD_FINISHED_OK;
					break;
				} else if (res == DL_RETRY) {
					continue;
				}
			}
		}

		/// <summary>
		/// status is set before the thread starts, so the runner counts this download as ongoing
		/// straight away.
		/// </summary>
		public void Start(ThreadPriority priority) {
			status = AssetBundleManager.DOWNLOAD_ONGOING;

			goingURL = 0;
			goingRetry = 0;

			thread = new Thread(() => { ThreadFunction(); });
			thread.Priority = priority;
			thread.Start ();
		}

		/// <summary>
		/// Only raises the flag; the thread stops at its next check, and WaitToFinish joins it.
		/// </summary>
		public void Stop() {
			killDL = true;
		}

		public void WaitToFinish() {
			thread.Join (); 
		}
	}


	/// <summary>
	/// Deletes the old cache folder, creates the current one, stores the base URLs and sets
	/// ServicePoint limits of 4 connections and 10 minutes idle time.
	/// </summary>
	public void Initialize(string[]  BaseURLs){
		ClearOldDirectories();

		//directory of the bundles
		directory = Application.persistentDataPath + BACaseClient.ASSET_REL_PATH;
		directory = directory.Replace ('\\', '/');

		if (!Directory.Exists (directory)) {
			Directory.CreateDirectory (directory);
		}
			
		baseURLs = BaseURLs;

		foreach (string baseURL in baseURLs) {
			string entry = BACaseClient.ASSET_REL_PATH + new Uri(baseURL).Host;
			ServicePoint sP = ServicePointManager.FindServicePoint (new Uri(entry));

			sP.ConnectionLimit = 4;
			sP.MaxIdleTime = 600000; // 10 minutes
		}
	}
		

	/// <summary>
	/// Resets the singleton statics and slowdown; alreadyOpenBundles is left as it is.
	/// </summary>
	public new static void ResetStaticVariables() {
		Singleton<AssetBundleManager>.SingletonResetStaticVariables();
		slowdown = 0;
	}

	/// <summary>
	/// Raises the kill flag and joins the runner, which stops and joins its downloads, then
	/// releases every open bundle and the base bundle, which is unloaded only outside fake mode.
	/// </summary>
	protected override void OnDestroy() {
		if (downloadStateInternal == DOWNLOAD_ONGOING) {
			dlThreadKill = true;
			WaitForDownloadToFinish ();
		}

		// unload all open bundles
		string[] shas = new string[alreadyOpenBundles.Count];
		// The keys are copied first because entries are removed from the dictionary while the loop
		// runs.
		alreadyOpenBundles.Keys.CopyTo (shas, 0);
		foreach (string sha in shas) {
			ManagedAssetBundle mab = alreadyOpenBundles [sha];
			mab.ForceUnload ();
			alreadyOpenBundles.Remove (sha);
		}

		alreadyOpenBundles.Clear ();

		if (baseBundle != null) {
			if (!fakeBundles) {
				baseBundle.Unload (true);
			}
			baseBundle = null;
		}

		base.OnDestroy();
	}	

	// clears the old download dir if it exists
	void ClearOldDirectories() {
		string dd = (Application.persistentDataPath + "/" + ASSETBUNDLE_DIRECTORY).Replace('\\', '/');
		if (Directory.Exists(dd)) {
			Directory.Delete(dd, true);
		}
	}


	/// <summary>
	/// Signalling every download before joining any lets them all stop at the same time; a download
	/// that ends between the two loops is not joined.
	/// </summary>
	private void StopAllDownloadsAndWait() {
		// stop all outstanding downloads
		for (int i = 0; i < downloads.Count; i++) {
			if (downloads [i].status == AssetBundleManager.DOWNLOAD_ONGOING) {
				downloads [i].Stop ();
			}
		}
		// wait to finish after stop command
		for (int i = 0; i < downloads.Count; i++) {
			if (downloads [i].status == AssetBundleManager.DOWNLOAD_ONGOING) {
				downloads [i].WaitToFinish ();
			}
		}
	}

	private int concurrentDownloads = 3;
	/// <summary>
	/// ChangeConcurrency writes this from any thread; the runner copies it into concurrentDownloads
	/// on each tick.
	/// </summary>
	private int concurrentDownloadsSwitchRequest = 3;

	/// <summary>
	/// Runs on dlThread. It starts the first batch, then polls every 250 ms to gather progress,
	/// detect failures and start waiting downloads until every download has finished.
	/// </summary>
	private void DownloadRunner() {
		// initial downloads
		int init = downloads.Count < concurrentDownloads ? downloads.Count : concurrentDownloads;

		for (int i = 0; i < init; i++) {
			downloads[i].Start(threadPriority);
		}

		while (true) {
			Thread.Sleep (250);
			concurrentDownloads = concurrentDownloadsSwitchRequest;

			// check if killing
			if (dlThreadKill) {
				downloadStateInternal = DOWNLOAD_FAILED;
				StopAllDownloadsAndWait ();
				break;
			}

			// get progress
			int finished = 0;
			int ongoing = 0;
			float maxprogresscurrent = 0;
			int totalBytesWritten = 0;

			for (int i = 0; i < downloads.Count; i++) {
				int writtenBytes = downloads [i].writtenBytes;
				int status = downloads [i].status;
	
				// test if out of space
				if (status == AssetBundleManager.DOWNLOAD_FAILED_OUT_OF_SPACE) {
					// This break leaves only the inner loop; the out-of-space check after it ends
					// the runner.
					downloadStateInternal = DOWNLOAD_FAILED_OUT_OF_SPACE;
					StopAllDownloadsAndWait ();
					break;
				}

				// test if some failed
				if (status == AssetBundleManager.DOWNLOAD_FAILED) {
					// One failed download does not stop the others; the overall result becomes
					// FAILED, but the runner keeps going until all have finished.
					downloadStateInternal = DOWNLOAD_FAILED;
				}

				// find if there are downloads ongoing and what is the progress of the bigger
				if (downloads [i].status == AssetBundleManager.DOWNLOAD_ONGOING) {
					ongoing++;
					float p = downloads [i].progress;
					if (p > maxprogresscurrent) {
						maxprogresscurrent = p;
					}
				}

				// find out how many downloads are finished
				if ((downloads [i].status == AssetBundleManager.DOWNLOAD_FINISHED_OK)|| (downloads [i].status == AssetBundleManager.DOWNLOAD_FAILED)) {
					finished++;
					totalBytesWritten += writtenBytes;
				}
			}

			// check if failed due to full disk
			if (downloadStateInternal == AssetBundleManager.DOWNLOAD_FAILED_OUT_OF_SPACE) {
				break;
			}

			// restart new downloads if max concurrency was not reached
			if (ongoing < concurrentDownloads) {
				for (int i = 0; i < downloads.Count; i++) {
					if (downloads[i].status == AssetBundleManager.DOWNLOAD_NOT_STARTED) {
						ongoing++;
						downloads [i].Start(threadPriority);
					}

					// stop if max concurrency was reached
					if (ongoing == concurrentDownloads) {
							break;
					}
				}
			}

			progressDoneFiles = finished;
			progressOneFile = maxprogresscurrent;
			progressTotalBytes = totalBytesWritten;

			// progressTotalFiles equals the number of queued downloads, set in
			// StartDownloadBundles.
			if (progressDoneFiles == progressTotalFiles) {
				break;
			}
		}
			
		// The progress fields are set to complete whatever the outcome; the result stays in
		// downloadStateInternal.
		progressDoneFiles = progressTotalFiles;
		progressOneFile = 1;
		// Only a run still marked ongoing becomes OK; failure codes are kept.
		if (downloadStateInternal == DOWNLOAD_ONGOING) {
			downloadStateInternal = DOWNLOAD_FINISHED_OK;
		}
	}

	/// <summary>
	/// Writes local time as 8 bytes of ticks.
	/// </summary>
	private static void WriteTimeStamp(string file){
		// saves the timestamp in ticks
		byte[] timestamp = BitConverter.GetBytes (DateTime.Now.Ticks);
		File.WriteAllBytes (file, timestamp);	
	}

	/// <summary>
	/// Stores the bundle file length as a 4-byte int in bundle.lng, then writes the current time to
	/// bundle.ts and to timestamp.
	/// </summary>
	private static void WriteTimeStampAndLength(string bundlepath){
		// save length of file
		long l = new FileInfo(bundlepath+"/bundle").Length;
		byte[] lengthfile = BitConverter.GetBytes ((int)l);
		File.WriteAllBytes (bundlepath+"/bundle.lng", lengthfile);

		WriteTimeStamp (bundlepath+"/bundle.ts");
		WriteTimeStamp (bundlepath+"/timestamp");
	}

	/// <summary>
	/// Valid when timestamp, bundle and bundle.ts exist, bundle.ts holds positive ticks and the
	/// bundle length equals bundle.lng. A missing bundle.lng or a short file throws, which is
	/// caught and gives false.
	/// </summary>
	private bool IsValidBundle(string path) {
		bool r = false;

		String[] files = { "/timestamp", "/bundle","/bundle.ts","/bundle.lng" };

		if (File.Exists(path + files[0]) &&
			File.Exists(path + files[1]) &&
			File.Exists(path + files[2])) {

			// check timestamp present and bigger than zero
			try {
				DateTime ts = new DateTime(BitConverter.ToInt64(File.ReadAllBytes(path + files[2]), 0));

				if (ts.Ticks > 0) {
					long uncompessedFileLength = new FileInfo (path+"/bundle").Length;

					byte[] expectedFileLength = File.ReadAllBytes (path + files[3]);
					int expected = BitConverter.ToInt32 (expectedFileLength, 0);

					if (uncompessedFileLength == expected) {
						r = true;
					}
				}
			}catch(Exception e){
			}
		}

		return r;
	}

	/// <summary>
	/// Loads the base bundle only once, and only if it is cached; in fake mode it stays null.
	/// </summary>
	private void OpenBaseBundle() {
		if (baseBundle == null) {
			string baseBundleSha = AssetsDictionary.Instance.GetBundleElementByBundleName(BACaseAssets.BASE_BUNDLE_NAME).sha1;
			if (AssetBundleManager.Instance.IsBundleCached(baseBundleSha)) {
				if (fakeBundles) {
					baseBundle = null;
				} else {
					baseBundle = AssetBundle.LoadFromFile (AssetBundleManager.Instance.GetBundlePath (baseBundleSha));
				}
			}
		}
	}

	public long GetCacheSize() {
		long r = 0;

		String[] dirs = Directory.GetDirectories (directory);

		foreach (string shadir in dirs) {
			string mydir = shadir.Replace ('\\', '/');

			if (File.Exists (mydir + "/bundle.lng")) {
				r += new FileInfo (mydir + "/timestamp").Length;
			}
		}

		return r;
	}

	/********
	 * LOAD BUNDLES INTO MEMORY
	 ********/

	public bool IsBundleCached(string bundlesha) {
		bool r = IsValidBundle (directory + "/" + bundlesha);

		return r;
	}

	/// <summary>
	/// Stops at the first sha that is not cached; an empty array gives true.
	/// </summary>
	public bool AreBundlesCached(string[] bundleshas){
		bool res = true;

		for (int i = 0; i < bundleshas.Length; i++) {
			if (!IsBundleCached (bundleshas[i])) {
				res = false;
				break;
			}
		}

		return res;
	}

	public string GetBundlePath(string bundlesha) {
		return directory + "/" + bundlesha + "/bundle";
	}

	/// <summary>
	/// Returns null if the bundle is not on disk. Otherwise it creates one shared entry per sha and
	/// returns it without raising its count, since counting happens in LoadAsset and
	/// IncreaseRefCount.
	/// </summary>
	public ManagedAssetBundle GetBundle(string bundlesha)  {
		// Base bundles are in file (not in memory)
		OpenBaseBundle ();

		// exit if bundle is not in disk
		if (!IsBundleCached(bundlesha)){
			return null;
		}

		// get the bundle if is not already loaded in memory by somebody else use
		if (!alreadyOpenBundles.ContainsKey (bundlesha)) {

			if (fakeBundles) {
				alreadyOpenBundles [bundlesha] = new ManagedAssetBundle (null,bundlesha);
			}

			else {

				// For the base bundle, the whole file is read and hashed, and the hash is sent as
				// an analytics event when NavigatorAnalytics has an instance.
				if (AssetsDictionary.Instance.GetBundleElementByBundleName (BACaseAssets.BASE_BUNDLE_NAME).sha1.Equals (bundlesha)) {
					// report the hash of the base bundle
					byte[] abuffer = File.ReadAllBytes(AssetBundleManager.Instance.GetBundlePath (bundlesha));
					UInt64 abHash = BlackcombXxHashEx.Hash(abuffer, 0, abuffer.Length);

					if (Singleton<NavigatorAnalytics>.Instance != null) {
						Singleton<NavigatorAnalytics>.Instance.TrackTutorialStepEvent(BlackcombOnlineManager.Instance.LoginUserId, "base_bundle_hash", abHash.ToString());
					}
				}


				alreadyOpenBundles[bundlesha] = new ManagedAssetBundle (AssetBundle.LoadFromFile (AssetBundleManager.Instance.GetBundlePath(bundlesha)), bundlesha);
			}
		}

		return alreadyOpenBundles [bundlesha];
	}
		
	void MarkPath(string path) {
	}

	/// <summary>
	/// Turns on fake mode and rebuilds each bundle directory with a placeholder bundle file and
	/// fresh marker files, so IsValidBundle accepts them.
	/// </summary>
	public void InitializeFakeBundles(List<BundleElement> bundleElements) {
		fakeBundles = true;

		foreach (var bundleElement in bundleElements) {
			string bundlesha = bundleElement.sha1;
			string bundlepath = directory + "/" + bundlesha;

			if (Directory.Exists (bundlepath)) {
				Directory.Delete (bundlepath, true);
			}
			Directory.CreateDirectory (bundlepath);

			File.WriteAllText (bundlepath+"/bundle","XXnonexistant");
			WriteTimeStampAndLength (bundlepath);
		}
	}

	/// <summary>
	/// Rewrites bundle.ts with the current time for every bundle directory that has one; the
	/// timestamp file is left unchanged.
	/// </summary>
	public void TouchBundles() {
		// find all downloaded bundles
		String[] dirs = Directory.GetDirectories (directory);

		foreach (string shadir in dirs) {
			string mydir = shadir.Replace ('\\', '/');

			// touch /bundle.ts and /timestamp
			string bundleFile = mydir + "/bundle.ts";
			string timeStampFile = mydir + "/timestamp";

			MarkPath (mydir);

			if (File.Exists (bundleFile)) {
				File.Delete (bundleFile);
				WriteTimeStamp (bundleFile);
				MarkPath (bundleFile);
			}

			if (File.Exists (timeStampFile)) {
				MarkPath (timeStampFile);
			}
		}
	}

    /// <summary>
    /// Deletes every directory that fails IsValidBundle, and every valid one whose timestamp is
    /// older than olderThanSeconds. TouchBundles does not refresh that timestamp, so with 86400 a
    /// bundle downloaded two days ago is removed.
    /// </summary>
    public void CleanBundles(int olderThanSeconds) {
        // find all downloaded bundles
		String[] dirs = Directory.GetDirectories (directory);
	
		foreach (string shadir in dirs) {
			string mydir = shadir.Replace ('\\', '/');
			
			if (!IsValidBundle(mydir)) {
				try {
					Directory.Delete(mydir,true);
				}catch(Exception e) {	
				}
				continue;
			}

			// read timestamp
			DateTime d = new DateTime(BitConverter.ToInt64(File.ReadAllBytes(mydir + "/timestamp"), 0));

			// judge only based on creation timestamp
			double diffs = (DateTime.Now - d).TotalSeconds;

			if (diffs > olderThanSeconds) {
				Directory.Delete(mydir, true);
				continue;
			}
		}
	}

	/// <summary>
	/// Coroutine that yields each frame while the runner reports ongoing; it ends at once if no
	/// download is running.
	/// </summary>
	public System.Collections.IEnumerator WaitForDownloadToFinishAsync() {
		while (downloadStateInternal == AssetBundleManager.DOWNLOAD_ONGOING) {
			yield return null;
		}
    }

	/// <summary>
	/// Blocks until the runner thread ends; it needs a thread created by an earlier
	/// StartDownloadBundles.
	/// </summary>
	public void WaitForDownloadToFinish() {
		dlThread.Join ();
	}

    /// <summary>
    /// Do not deadlock!!!!!! on our side
    /// We colud change the priority to MIN
    /// </summary>
    /// <param name="priority"></param>
	public void SwitchPriority(ThreadPriority priority) {
		// Changes only the runner's priority; Download threads keep the priority they were started
		// with.
		dlThread.Priority = priority;
	}

	/// <summary>
	/// Takes effect on the runner's next 250 ms tick.
	/// </summary>
	public void ChangeConcurrency(int aconcurrency) {
		concurrentDownloadsSwitchRequest = aconcurrency;
	}

	/// <summary>
	/// Clears both state fields so WasStarted returns false again.
	/// </summary>
	public void ResetDownloadState() {		
		downloadState = DOWNLOAD_NOT_STARTED;
		downloadStateInternal = DOWNLOAD_NOT_STARTED;
	}

	/// <summary>
	/// Based on downloadState, which changes only after the runner thread has finished.
	/// </summary>
	public bool DidFail() {
		return downloadState == DOWNLOAD_FAILED || downloadState == DOWNLOAD_FAILED_OUT_OF_SPACE;
	}

	public bool DidFailOutOfDiskSpace() {
		return downloadState == DOWNLOAD_FAILED_OUT_OF_SPACE;
	}

	public bool IsRunning() {
		return downloadState == DOWNLOAD_ONGOING;
	}

	public bool WasStarted() {
		return downloadState != DOWNLOAD_NOT_STARTED;
	}

    /// <summary>
    /// Starts downloading the bundles that are not cached yet.
    /// Returns the number of bundles downloading, can be any number from 0 to more
    /// </summary>
    /// <param name="bundleshas"></param>
    /// <param name="priority"></param>
    /// <param name="maxConcurrentConnections"></param>
    /// <param name="timeout"></param>
    /// <param name="readWriteTimeout"></param>
    /// <returns></returns>
	public int StartDownloadBundles(string[] bundleshas, ThreadPriority priority, int maxConcurrentConnections = 3, int timeout = 30000, int readWriteTimeout=60000 ) {
		// In fake mode nothing is downloaded, and progress and state report success at once.
		if (fakeBundles) {
			progressDoneFiles = bundleshas.Length;
			progressOneFile = 1;
			downloadState = DOWNLOAD_FINISHED_OK;
			return progressDoneFiles;
		}

		if (!proxyEvaluated) {
			proxyEvaluated = true;
			proxy = GARLETORNativeHelpers.Instance().GetProxy();
		}

		// Both timeouts are set here to fixed values, 180 s for the response and 30 s for reads,
		// whatever values were passed in.
		timeout = 180 * 1000;
		readWriteTimeout = 30 * 1000;

		threadPriority = priority;
		downloads = new List<Download> ();

		progressDoneFiles = 0;
		progressOneFile = 0;
		progressTotalBytes = 0;
		concurrentDownloads = maxConcurrentConnections;
		concurrentDownloadsSwitchRequest = maxConcurrentConnections;

		for (int i=0; i < bundleshas.Length; i++){
			string sha = bundleshas [i];
			string bundledir = directory + "/" + sha;

			if (Directory.Exists (bundledir)) {
				// Only checks that the files exist; full validation is left to IsValidBundle.
				bool valid = File.Exists (bundledir + "/bundle.ts") && File.Exists(bundledir + "/bundle");
				if (!valid) {
					Directory.Delete (bundledir, true);
				}else {
					continue;
				}
			}

			Download d = new Download (sha, bundledir, baseURLs, 3, timeout, readWriteTimeout, proxy);

			downloads.Add (d);

			// The directory must exist before the Download thread writes the bundle file into it.
			Directory.CreateDirectory (bundledir);
		}

		progressTotalFiles = downloads.Count;
		int downloadcount = downloads.Count;

		if (downloadcount == 0) {
			return 0;
		}


		downloadState = DOWNLOAD_ONGOING;
		downloadStateInternal = DOWNLOAD_ONGOING;
		dlThread = new Thread(() => {
			DownloadRunner();
			// The public state is copied from the internal one only after the runner returns.
			downloadState = downloadStateInternal;
		});
		dlThread.Priority = threadPriority;
		dlThread.Start ();

		return downloadcount;
	}

	public const string FULL_DATA_ASSET = "FullData";

	public enum LoadingStatus { NotStarted, Loading, Complete }

	public LoadingStatus loadingStatus = LoadingStatus.NotStarted;

	/// <summary>
	/// Uses the manifest's root directory as the only base URL; the status becomes Complete once
	/// the synchronous setup returns.
	/// </summary>
	public void Initialize(ManifestElement manifest) {
		loadingStatus = LoadingStatus.Loading;
		Initialize(new string[] { manifest.rootDirectory });
		loadingStatus = LoadingStatus.Complete;
	}

	/// <summary>
	/// Logs a warning with errorCode and returns null when AssetsDictionary has no instance or does
	/// not list the name; otherwise GetBundle decides, and it also returns null for a bundle that
	/// is not cached.
	/// </summary>
	public ManagedAssetBundle GetAssetBundle(string errorCode, string bundleName) {
		BundleElement element = AssetsDictionary.Instance == null ? null : AssetsDictionary.Instance.GetBundleElementByBundleName(bundleName);
		if (element == null) {
			Debug.LogWarning(errorCode + ": no bundle " + bundleName + " in the manifest");
			return null;
		}
		return GetBundle(element.sha1);
	}
}
}
