using online.common.services.itemtx.client;

namespace online.common.services.itemtx
{
	public class ItemTxCommandPowerUp : ItemTxCommand
	{
		/// <summary>
		/// A material spent on the power-up: its item definition, how many, and the instance taken from.
		/// </summary>
		public class ItemReference
		{
			public long ReferenceID { get; set; }
			public long Quantity { get; set; }
			public long ItemInstanceId { get; set; }
		}

		public override string Type
		{
			get { return "PowerUp"; }
		}

		public long InstanceId { get; set; }
		public long ItemDefId { get; set; }
		public int RollSequence { get; set; }
		public ItemReference[] Items { get; set; }
	}
}
