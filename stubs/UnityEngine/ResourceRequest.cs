// Stand-in for Unity's UnityEngine.ResourceRequest: a finished Resources.LoadAsync.
namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		readonly Object loadedAsset;

		internal ResourceRequest(Object asset) : base(true)
		{
			loadedAsset = asset;
		}

		public Object asset
		{
			get { return loadedAsset; }
		}
	}
}
