// Stand-in for Photon's ExitGames.Client.Photon.EventData: an event's code and its parameters.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class EventData
	{
		public byte Code;

		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key]
		{
			get
			{
				object value;
				Parameters.TryGetValue(key, out value);
				return value;
			}
		}
	}
}
