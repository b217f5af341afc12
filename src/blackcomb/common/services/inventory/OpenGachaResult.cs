/*
 * The gacha success code under a shorter name, the same string as EBlackcombGachaResult.SUCCESS.
 */
namespace blackcomb.common.services.inventory
{
	public static class OpenGachaResult
	{
		public const string Success = BlackcombGachaResponse.EBlackcombGachaResult.SUCCESS;
	}
}
