namespace TalviNia.Store.Ads
{
	// The outcome of showing a rewarded video ad.
	public class AdFlowResult
	{
		public AdFlowResultCode code;
	}
}
