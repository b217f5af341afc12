// Stand-in for Unity's UnityEngine.AssetBundle: a bundle file opened by path. The stand-in's bundles are zip archives whose
// entries are named by the asset paths of the manifest; each entry is handed out as a TextAsset. A bundle that is no zip
// (a blank placeholder) holds no assets, so its loads answer null.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
			try
			{
				using (ZipArchive zip = ZipFile.OpenRead(path))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						using (Stream stream = entry.Open())
						using (MemoryStream content = new MemoryStream())
						{
							stream.CopyTo(content);
							bundle.entries[entry.FullName] = content.ToArray();
						}
					}
				}
			}
			catch (InvalidDataException)
			{
			}
			return bundle;
		}

		public Object LoadAsset(string name)
		{
			byte[] content;
			if (name == null || !entries.TryGetValue(name, out content))
			{
				return null;
			}
			return new TextAsset(Path.GetFileNameWithoutExtension(name), content);
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return new AssetBundleRequest(LoadAsset(name));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			Destroy(this);
		}
	}
}
