using System.Collections.Generic;

namespace online.common.services.itemtx.client
{
	public class ItemTxCommandPowerUp : ItemTxCommand
	{
		public override string Type
		{
			get { return "PowerUp"; }
		}

		public long InstanceId { get; set; }
		public long ItemDefId { get; set; }
		public int RollSequence { get; set; }
		public List<long> Items { get; set; }
	}
}
