/*
 * A deeplink click's destination, its parameters, and lists of effect payload JSON strings grouped
 * by server action.
 */
using System.Collections.Generic;

namespace online.common.services.deeplink
{
	public class ClickResponse
	{
		public string destination;
		public Dictionary<string, string> parameters;
		public Dictionary<string, List<string>> effectPayloadJsonsByAction;
	}
}
