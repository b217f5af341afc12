// Stand-in for Unity's UnityEngine.AssetBundle: a bundle file opened by path; its packed assets can't be read here, so loads answer null.
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return new AssetBundle { name = Path.GetFileName(path) };
		}

		public Object LoadAsset(string name)
		{
			return null;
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
