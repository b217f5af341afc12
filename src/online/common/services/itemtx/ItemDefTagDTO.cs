/*
 * A named tag for item definitions.
 */
namespace online.common.services.itemtx
{
	public class ItemDefTagDTO
	{
		public long id;
		public string name;
	}
}
