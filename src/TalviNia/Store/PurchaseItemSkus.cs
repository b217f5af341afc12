namespace TalviNia.Store
{
	// Prefixes of purchase item skus that tell what kind of store tile shows them.
	public static class PurchaseItemSkus
	{
		public const string TAG_VC = "vc_";
		public const string TAG_FYBER_VIDEO = "fyber_video";
		public const string TAG_FYBER_OFFERWALL = "fyber_offerwall";
		public const string TAG_OFFERTORO_VIDEO = "offertoro_video";
		public const string TAG_OFFERTORO_OFFERWALL = "offertoro_offerwall";
	}
}
