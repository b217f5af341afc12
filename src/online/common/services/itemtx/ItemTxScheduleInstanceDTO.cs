/*
 * One schedule running on an item instance, with its last and next run times; Clone gives an
 * independent copy, because every field is a value type.
 */
using System;

namespace online.common.services.itemtx
{
	public class ItemTxScheduleInstanceDTO
	{
		public long id;
		public long itemTxScheduleDef_id;
		public long itemInstance_id;
		public DateTime? lastRunOn;
		public DateTime? nextRunOn;

		public ItemTxScheduleInstanceDTO Clone()
		{
			return (ItemTxScheduleInstanceDTO)MemberwiseClone();
		}
	}
}
