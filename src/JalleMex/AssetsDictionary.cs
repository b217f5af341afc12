/*
 * Indexes the bundles and assets of an XML manifest so that a bundle or asset can be found by
 * bundle name, bundle SHA-1, or asset path or file name, with or without extension. Create parses
 * the manifest text into a single shared Instance, whose constructor fills every lookup table at
 * once. The string lookups try the tables in a fixed order and then retry with a leading slash.
 * GenerateFakeManifest scans the project's Resources and Bundles folders for bundle directories
 * and writes a manifest for them under the persistent data path, with placeholder hashes and
 * sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using GARLETOR;
using UnityEngine;

namespace JalleMex
{
	public class AssetsDictionary
	{
		/// <summary>
		/// Used both as the manifest's rootDirectory and as the folder name the fake manifest is
		/// written to.
		/// </summary>
		public const string FAKE_SERVERBUILD_NUMBER = "6666666666";
		/// <summary>
		/// Stays null until Create is called, and ResetStaticVariables sets it back to null.
		/// </summary>
		public static AssetsDictionary Instance = null;

		public List<BundleElement> allBundles = new List<BundleElement>();

		Dictionary<string, BundleElement> bundleByName = new Dictionary<string, BundleElement>();
		Dictionary<string, BundleElement> bundleBySha1 = new Dictionary<string, BundleElement>();



		Dictionary<string, BundleElement> bundleByAssetPathWithoutExtension = new Dictionary<string, BundleElement>();
		Dictionary<string, BundleElement> bundleByAssetNameWithoutExtension = new Dictionary<string, BundleElement>();

		Dictionary<string, AssetElement> assetByAssetPathWithoutExtension = new Dictionary<string, AssetElement>();
		Dictionary<string, AssetElement> assetByAssetNameWithoutExtension = new Dictionary<string, AssetElement>();



		Dictionary<string, BundleElement> bundleByAssetPathWithExtension = new Dictionary<string, BundleElement>();
		Dictionary<string, BundleElement> bundleByAssetNameWithExtension = new Dictionary<string, BundleElement>();

		Dictionary<string, AssetElement> assetByAssetPathWithExtension = new Dictionary<string, AssetElement>();
		Dictionary<string, AssetElement> assetByAssetNameWithExtension = new Dictionary<string, AssetElement>();

		/// <summary>
		/// Every table is filled here and never changed afterwards. Dictionary.Add throws on a
		/// duplicate key, so two bundles with the same name or SHA-1, or two assets with the same
		/// file name in different folders, make construction fail.
		/// </summary>
		private AssetsDictionary(string text)
		{
			ManifestElement dict = XMLReader.ParseXmlString<ManifestElement>(text);

			foreach(BundleElement b in dict.bundles)
			{
				allBundles.Add(b);
				bundleByName.Add(b.name, b);
				bundleBySha1.Add(b.sha1, b);

				foreach(AssetElement a in b.assets)
				{
					string fullPath = a.path;
					// For an asset path with no directory, Path.GetDirectoryName yields an empty
					// string, so this key starts with '/'. GetBundleElementByString and
					// GetAssetElementByString retry with a leading slash to reach such keys.
					string fullPathWithoutExtension = Path.GetDirectoryName(a.path) + '/' + Path.GetFileNameWithoutExtension(a.path);
					string simpleName =  Path.GetFileName(a.path);
					string simpleNameWithoutExtension =  Path.GetFileName(fullPathWithoutExtension);

					bundleByAssetPathWithExtension.Add(fullPath, b);
					assetByAssetPathWithExtension.Add(fullPath, a);

					bundleByAssetPathWithoutExtension.Add(fullPathWithoutExtension, b);
					assetByAssetPathWithoutExtension.Add(fullPathWithoutExtension, a);

					bundleByAssetNameWithExtension.Add(simpleName, b);
					assetByAssetNameWithExtension.Add(simpleName, a);

					bundleByAssetNameWithoutExtension.Add(simpleNameWithoutExtension, b);
					assetByAssetNameWithoutExtension.Add(simpleNameWithoutExtension, a);
				}
			}
		}

		public static void ResetStaticVariables()
		{
			Instance = null;
		}

		/// <summary>
		/// Replaces any existing Instance. Callers must call this before reading Instance.
		/// </summary>
		public static void Create(string text)
		{
			Instance = new AssetsDictionary(text);
		}

		public BundleElement GetBundleElementByBundleName(string name)
		{
			BundleElement bundle = null;
			bundleByName.TryGetValue(name, out bundle);
			return bundle;
		}

		public BundleElement GetBundleElementByBundleSha1(string sha1)
		{
			BundleElement bundle = null;
			bundleBySha1.TryGetValue(sha1, out bundle);
			return bundle;
		}


		public BundleElement GetBundleElementByAssetPathWithExtension(string path)
		{
			BundleElement bundle = null;
			bundleByAssetPathWithExtension.TryGetValue(path, out bundle);
			return bundle;
		}

		public BundleElement GetBundleElementByAssetPathWithoutExtension(string path)
		{
			BundleElement bundle = null;
			bundleByAssetPathWithoutExtension.TryGetValue(path, out bundle);
			return bundle;
		}

		public BundleElement GetBundleElementByAssetNameWithExtension(string path)
		{
			BundleElement bundle = null;
			bundleByAssetNameWithExtension.TryGetValue(path, out bundle);
			return bundle;
		}

		public BundleElement GetBundleElementByAssetNameWithoutExtension(string path)
		{
			BundleElement bundle = null;
			bundleByAssetNameWithoutExtension.TryGetValue(path, out bundle);
			return bundle;
		}


		/// <summary>
		/// Tries the most specific key first: full path with extension, then full path without it,
		/// then file name with and without extension. The first table that holds the key gives the
		/// result, or null if none does.
		/// </summary>
		BundleElement GetBundleElementByStringInternal(string path)
		{
			BundleElement bundle = null;
			bundle = GetBundleElementByAssetPathWithExtension(path);
			if(bundle == null)
			{
				bundle = GetBundleElementByAssetPathWithoutExtension(path);
			}

			if(bundle == null)
			{
				bundle = GetBundleElementByAssetNameWithExtension(path);
			}

			if(bundle == null)
			{
				bundle = GetBundleElementByAssetNameWithoutExtension(path);
			}
			return bundle;
		}

		/// <summary>
		/// The retry with a leading slash matches the keys built for assets whose path has no
		/// directory.
		/// </summary>
		public BundleElement GetBundleElementByString(string path)
		{
			BundleElement bundle = GetBundleElementByStringInternal(path);
			if(bundle == null)
			{
				bundle = GetBundleElementByStringInternal("/" + path);	
			}

			return bundle;
		}




		public AssetElement GetAssetElementByAssetPathWithExtension(string path)
		{
			AssetElement asset = null;
			assetByAssetPathWithExtension.TryGetValue(path, out asset);
			return asset;
		}

		public AssetElement GetAssetElementByAssetPathWithoutExtension(string path)
		{
			AssetElement asset = null;
			assetByAssetPathWithoutExtension.TryGetValue(path, out asset);
			return asset;
		}

		public AssetElement GetAssetElementByAssetNameWithExtension(string path)
		{
			AssetElement asset = null;
			assetByAssetNameWithExtension.TryGetValue(path, out asset);
			return asset;
		}

		public AssetElement GetAssetElementByAssetNameWithoutExtension(string path)
		{
			AssetElement asset = null;
			assetByAssetNameWithoutExtension.TryGetValue(path, out asset);
			return asset;
		}


		/// <summary>
		/// Same four-step order as GetBundleElementByStringInternal, returning the asset entry
		/// rather than its bundle.
		/// </summary>
		AssetElement GetAssetElementByStringInternal(string path)
		{
			AssetElement asset = GetAssetElementByAssetPathWithExtension(path);
			if(asset == null)
			{
				asset = GetAssetElementByAssetPathWithoutExtension(path);
			}

			if(asset == null)
			{
				asset = GetAssetElementByAssetNameWithExtension(path);
			}

			if(asset == null)
			{
				asset = GetAssetElementByAssetNameWithoutExtension(path);
			}
			return asset;
		}

		public AssetElement GetAssetElementByString(string path)
		{
			AssetElement asset = GetAssetElementByStringInternal(path);
			if(asset == null)
			{
				asset = GetAssetElementByStringInternal("/" + path);	
			}

			return asset;
		}


		/// <summary>
		/// Returns the live table keyed by file name with extension, not a copy, so changes by the
		/// caller alter lookups.
		/// </summary>
		public Dictionary<string, AssetElement> GetAllAssets()
		{
			return assetByAssetNameWithExtension;
		}

		public List<BundleElement> GetAllBundles()
		{
			return allBundles;
		}




		/// <summary>
		/// Regular and base bundle directories each become one bundle holding their top-level
		/// files, with base bundles added after regular ones. Each file in a per-file directory
		/// becomes a bundle of its own, named after the file without extension. One running index
		/// gives every bundle a distinct SHA-1 key, so the bundleBySha1 table built from this
		/// manifest gets no duplicate keys.
		/// </summary>
		public static void GenerateFakeManifest()
		{
			string bakePath = '/' + FAKE_SERVERBUILD_NUMBER;
			string manifestPath = Application.persistentDataPath + "/ManifestFiles" + bakePath + "/Manifest.xml";
 
			string assetsDir = Application.dataPath + "/Resources";
			string bundleTargetDir = Application.dataPath + "/Bundles";

			List<string> bundlePaths = new List<string>();
			List<string> perFileBundlePaths = new List<string>();
			List<string> baseBundlePaths = new List<string>();

			SearchBundles(assetsDir, bundlePaths, perFileBundlePaths, baseBundlePaths);
			SearchBundles(bundleTargetDir, bundlePaths, perFileBundlePaths, baseBundlePaths);

			// Appending here puts base bundles after every regular bundle, so they take the later
			// index values.
			for(int i = 0; i < baseBundlePaths.Count; i++)
			{
				bundlePaths.Add(baseBundlePaths[i]);
			}

			List<string> perAssetBundlePaths = new List<string>();
			foreach(string s in perFileBundlePaths)
			{
				// Directory.GetFiles is not recursive, so only files directly inside a per-file
				// directory become bundles.
				foreach(string path in Directory.GetFiles(s))
				{
					perAssetBundlePaths.Add(path);
				}
			}

			ManifestElement dict = new ManifestElement();
			dict.rootDirectory = FAKE_SERVERBUILD_NUMBER;
			int index = 0;
			foreach(string bundlePath in bundlePaths)
			{
				string name = bundlePath.Replace('\\', '/').Split('/').Last();
				BundleElement bundle = new BundleElement();
				bundle.name = name;
 				// Index 3 gives the constant prefix followed by "00003".
 				bundle.sha1 = "6666666666666666666666666666666666666" + string.Format("{0:D5}", index);
				bundle.size = "999";

				index++;

				foreach(string s in Directory.GetFiles(bundlePath))
				{
					// Skips Unity's .manifest files that sit next to the assets.
					if(s.Contains(".manifest"))
						continue;

					AssetElement asset = new AssetElement();
					asset.path = CleanFakeManifestAssetPath(s);
					asset.type = "Generic";
					bundle.assets.Add(asset);
				}

				dict.bundles.Add(bundle);
			}

			foreach(string path in perAssetBundlePaths)
			{
				if(path.Contains(".manifest"))
					continue;

				
				string name = Path.GetFileNameWithoutExtension(path);
				BundleElement bundle = new BundleElement();
				bundle.name = name;
 				bundle.sha1 = "6666666666666666666666666666666" + index.ToString("D7");
				bundle.size = "999";

				index++;
			
				AssetElement asset = new AssetElement();
				asset.path = CleanFakeManifestAssetPath(path);
				asset.type = "Generic";
				bundle.assets.Add(asset);

				dict.bundles.Add(bundle);
			}

			// The placeholder is written into the file, the file is hashed, and the placeholder is
			// then replaced by that hash. The stored value is therefore the hash of the file as it
			// was while it still held the placeholder.
			dict.manifestFileSha1 = "==FILE_SHA1==";


			XMLWriter xmlWriter = new XMLWriter();
			xmlWriter.Append(dict);
			xmlWriter.WriteAbsolute(manifestPath);

			string sha1 = GetSha1OfFile(manifestPath);
			string manifestText = File.ReadAllText(manifestPath);
			manifestText = manifestText.Replace("==FILE_SHA1==", sha1);

			File.WriteAllText(manifestPath, manifestText);
		}

		static string CleanFakeManifestAssetPath(string str)
		{
			str = str.Replace('\\', '/');
			int index = str.IndexOf("Assets/Resources/");
			if(index == -1)
			{
				return Path.GetFileName(str);
			}
			return str.Substring(index);
		}

		static string GetSha1OfFile(string path)
		{
			string manifestHashText = string.Empty;

			using(FileStream manifestFile = File.OpenRead(path))
			{
				SHA1Managed sha1 = new SHA1Managed();
				byte[] hash = sha1.ComputeHash(manifestFile);
				// Gives 40 uppercase hex digits with the dashes from BitConverter removed.
				manifestHashText = BitConverter.ToString(hash).Replace("-", string.Empty);
			}

			return manifestHashText;
		}


		/// <summary>
		/// Walks the tree depth-first. A directory that matches one of the suffixes is recorded and
		/// not descended into, and only directories that match none are searched further.
		/// </summary>
		static void SearchBundles(string dir, List<string> bundlePaths, List<string> perFileBundlePaths, List<string> baseBundlePaths)
		{
			foreach(string subdir in Directory.GetDirectories(dir))
			{
				bool search = true;
				// This check must come before the ".bundle" test, because a ".perfile.bundle" path
				// also contains ".bundle" and would otherwise be treated as a regular bundle.
				if(subdir.Contains(".perfile.bundle"))
				{
					perFileBundlePaths.Add(subdir);
					search = false;
				}
				else if(subdir.Contains(".bundle"))
				{
					bundlePaths.Add(subdir);
					search = false;
				}
				else if(subdir.Contains(".base"))
				{
					baseBundlePaths.Add(subdir);
					search = false;
				}

				if(search)
				{
					SearchBundles(subdir, bundlePaths, perFileBundlePaths, baseBundlePaths);
				}
			}
		}

	}
}
