// Item tags the home screen looks items up by (besides blackcomb.common.services.inventory.TagId).
public static class BlackcombItemTag
{
	public const long Canister = 6;
}
