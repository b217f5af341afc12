/*
 * Gives another player's item, whose numbers arrive as text, the same IItemDataProvider view that
 * ItemInstanceWrapper gives local items. Getters parse the summary's strings and setters write
 * invariant text back into the same summary, so writes change the DTO itself.
 */
using System;
using System.Globalization;
using blackcomb.common.services.players;

namespace blackcomb.common
{
	/// <summary>
	/// An item of another player, from the string summary the server sends, seen through IItemDataProvider.
	/// </summary>
	public class InventoryItemSummaryWrapper : IItemDataProvider
	{
		public readonly InventoryItemSummaryDto summary;

		public InventoryItemSummaryWrapper(InventoryItemSummaryDto summary)
		{
			this.summary = summary;
		}

		public long Id
		{
			get { return ToLong(summary.itemInstance_id); }
			set { summary.itemInstance_id = ToText(value); }
		}

		public int Level
		{
			get { return (int)ToLong(summary.level); }
			set { summary.level = ToText(value); }
		}

		public int Quantity
		{
			get { return (int)ToLong(summary.quantity); }
			set { summary.quantity = ToText(value); }
		}

		public long ItemDef_Id
		{
			get { return ToLong(summary.itemDef_id); }
			set { summary.itemDef_id = ToText(value); }
		}

		public long ItemSlot_Sequence
		{
			get { return ToLong(summary.itemSlotSequence); }
			set { summary.itemSlotSequence = ToText(value); }
		}

		public long? ItemSlot_Id
		{
			// An empty or null slot id reads as no slot, and setting null writes null back, so the
			// round trip keeps it.
			get { return string.IsNullOrEmpty(summary.itemSlot_id) ? (long?)null : ToLong(summary.itemSlot_id); }
			set { summary.itemSlot_id = value.HasValue ? ToText(value.Value) : null; }
		}

		/// <summary>
		/// Summaries list only items that exist, so none is destroyed.
		/// </summary>
		public bool IsDestroyed
		{
			get { return false; }
			// Writes are discarded, so the value always reads false.
			set { }
		}

		public string Meta
		{
			get { return summary.meta; }
			set { summary.meta = value; }
		}

		public bool IsLocal
		{
			// False marks a remote item; ItemInstanceWrapper answers true.
			get { return false; }
		}

		static long ToLong(string value)
		{
			// Null or empty text reads as 0; non-numeric text throws FormatException and values
			// beyond long range throw OverflowException.
			return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		static string ToText(long value)
		{
			// E.g. 42 becomes "42" whatever the device culture.
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
