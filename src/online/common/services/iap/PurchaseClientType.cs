/*
 * Kinds of purchase client; Unknown comes first, so an unset value reads as Unknown.
 */
namespace online.common.services.iap
{
	public enum PurchaseClientType
	{
		Unknown,
		GooglePlay,
		AppleAppStore,
		Amazon,
		Fyber,
		UnityAds,
		AdColony
	}
}
