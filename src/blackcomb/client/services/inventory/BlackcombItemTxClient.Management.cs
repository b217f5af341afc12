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

		/// <summary>
		/// Item def tags that TagId does not name.
		/// </summary>
		public static class ItemTagType
		{
			public const long KEY = 10;
			public const long MODIFIER = 11;
		}
	}
}
