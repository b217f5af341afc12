/*
 * A command of type RepCharacter that gives both the new and the previous sequence and item
 * definition id.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandSetRepChar : ItemTxCommand
	{
		public override string Type
		{
			get { return "RepCharacter"; }
		}

		public long repCharacterSequence { get; set; }
		public long prevRepCharacterSequence { get; set; }
		public long repChar_ItemDef_Id { get; set; }
		public long prevRepChar_ItemDef_Id { get; set; }
	}
}
