/*
 * Carries a command's Type together with its Data as a string.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandDTO
	{
		public string Type { get; set; }
		public string Data { get; set; }
	}
}
