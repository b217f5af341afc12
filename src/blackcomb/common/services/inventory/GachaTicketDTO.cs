namespace blackcomb.common.services.inventory
{
	/// <summary>
	/// A gacha opened on the client; the server replays the roll from the item and its roll sequence.
	/// </summary>
	public class GachaTicketDTO
	{
		public long ItemInstanceId { get; set; }

		public long ItemDefId { get; set; }

		public int RollSequence { get; set; }
	}
}
