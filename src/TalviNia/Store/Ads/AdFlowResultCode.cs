/*
 * How a rewarded video ad ended, carried in AdFlowResult's code field.
 */
namespace TalviNia.Store.Ads
{
	public enum AdFlowResultCode
	{
		Completed,
		Aborted,
		Error,
		NotAvailable,
	}
}
