using common.x.tinyjson;

namespace online.common.services.itemtx.client
{
	/// <summary>
	/// A change of the user's items made on the client and replayed on the server; sent as an
	/// ItemTxCommandDTO of the command's Type and its fields in JSON.
	/// </summary>
	public abstract class ItemTxCommand
	{
		[Exclude]
		public abstract string Type { get; }

		public static string Serialize(ItemTxCommand command)
		{
			return JSON.Dump(command, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);
		}
	}
}
