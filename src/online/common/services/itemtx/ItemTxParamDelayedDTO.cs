/*
 * A delayed item transaction parameter with a quantity and an unlockOn time; Clone gives an
 * independent copy, because every field is a value type.
 */
using System;

namespace online.common.services.itemtx
{
	public class ItemTxParamDelayedDTO
	{
		public long id;
		public long itemTxParam_id;
		public long itemInstance_id;
		public long itemDef_id;
		public int quantity;
		public DateTime? unlockOn;

		public ItemTxParamDelayedDTO Clone()
		{
			return (ItemTxParamDelayedDTO)MemberwiseClone();
		}
	}
}
