/*
 * A save game's data string, owner id and last save time as a long.
 */
namespace online.common.services.accounts
{
	public class SaveGameDescription
	{
		public string saveGameData;
		public string userId;
		public long lastSavedOn;
	}
}
