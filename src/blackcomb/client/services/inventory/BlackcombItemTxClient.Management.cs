namespace blackcomb.client.services.inventory
{
	public sealed partial class BlackcombItemTxClient
	{
		/// <summary>
		/// Which Begin...Management call is open, if any.
		/// </summary>
		public enum Management
		{
			None,
			Inventory,
			Gacha,
		}

		public Management ActiveManagement { get; private set; }
	}
}
