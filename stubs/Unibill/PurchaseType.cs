// Stand-in for Unibill's Unibill.PurchaseType.
namespace Unibill
{
	public enum PurchaseType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}
}
