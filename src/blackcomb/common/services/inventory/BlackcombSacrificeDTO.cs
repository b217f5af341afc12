/*
 * Sacrifice state from the server: roll sequence, sacrifice and vortex data versions, and vortex
 * tier and points.
 */
namespace blackcomb.common.services.inventory
{
	public class BlackcombSacrificeDTO
	{
		public int rollSequence { get; set; }

		public int sacrificeDataVersion { get; set; }

		public int vortexDataVersion { get; set; }

		public int vortexTierId { get; set; }

		public int vortexPoints { get; set; }
	}
}
