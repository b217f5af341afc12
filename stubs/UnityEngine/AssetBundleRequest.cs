// Stand-in for Unity's UnityEngine.AssetBundleRequest: a finished load from a bundle.
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object loadedAsset;

		internal AssetBundleRequest(Object asset) : base(true)
		{
			loadedAsset = asset;
		}

		public Object asset
		{
			get { return loadedAsset; }
		}
	}
}
