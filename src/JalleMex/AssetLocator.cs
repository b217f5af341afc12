using System;
using System.Collections.Generic;

namespace JalleMex
{
	/// <summary>
	/// Finds assets by folder in the asset manifest.
	/// </summary>
	public class AssetLocator
	{
		static AssetLocator s_Instance;

		public static AssetLocator Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new AssetLocator();
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// Every asset of the bundles whose path lies in the folder, by its path.
		/// </summary>
		public IEnumerable<KeyValuePair<string, AssetElement>> GetAssetBundleInFolder(string folder)
		{
			if (AssetsDictionary.Instance == null)
			{
				yield break;
			}

			foreach (BundleElement bundle in AssetsDictionary.Instance.GetAllBundles())
			{
				foreach (AssetElement asset in bundle.assets)
				{
					if (asset.path != null && asset.path.IndexOf(folder, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						yield return new KeyValuePair<string, AssetElement>(asset.path, asset);
					}
				}
			}
		}
	}
}
