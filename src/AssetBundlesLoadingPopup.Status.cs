public partial class AssetBundlesLoadingPopup
{
	private enum Status
	{
		Downloading,
		Error,
		Done,
	}

	/// <summary>
	/// Holds Downloading, the enum's first value, until it is assigned.
	/// </summary>
	private Status status;
}
