/*
 * A command of type LockItem that sets or clears the lock on one item instance.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandLockItem : ItemTxCommand
	{
		public override string Type
		{
			get { return "LockItem"; }
		}

		public long ItemInstanceId { get; set; }
		public bool IsLocked { get; set; }
	}
}
