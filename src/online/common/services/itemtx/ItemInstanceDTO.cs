/*
 * One item instance: its definition, slot and sequence, quantity, level, metadata, owner,
 * timestamps, expiry, optional max quantity and a destroyed flag.
 */
using System;

namespace online.common.services.itemtx
{
	public class ItemInstanceDTO
	{
		public long id;
		public long itemDef_id;
		public long? itemSlot_id;
		public long itemSlotSequence;
		public int quantity;
		public int level;
		public string meta;
		public long? user_id;
		public DateTime? createdOn;
		public DateTime? modifiedOn;
		public DateTime? expiryTime;
		public DateTime? lastSaved;
		public int? maxQuantity;
		public bool isDestroyed;

		/// <summary>
		/// MemberwiseClone copies every field; each field is a value type or a string, so a change
		/// to the copy never reaches the original.
		/// </summary>
		public ItemInstanceDTO Clone()
		{
			return (ItemInstanceDTO)MemberwiseClone();
		}
	}
}
