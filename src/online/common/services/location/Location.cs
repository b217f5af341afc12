/*
 * A point given by its latitude and longitude as doubles.
 */
namespace online.common.services.location
{
	public class Location
	{
		public double latitude;
		public double longitude;
	}
}
