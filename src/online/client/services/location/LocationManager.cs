using online.common.services.location;

namespace online.client.services.location
{
	/// <summary>
	/// Where the server says the player is: the latest location result.
	/// </summary>
	public class LocationManager
	{
		private static LocationManager instance;

		public static LocationManager Instance
		{
			get { return instance ?? (instance = new LocationManager()); }
		}

		public LocationResult LastLocation { get; private set; }

		public void ProcessLocationData(LocationResult result)
		{
			LastLocation = result;
		}
	}
}
