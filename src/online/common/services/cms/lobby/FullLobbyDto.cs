/*
 * A lobby's id, name, meta string and string content map, all as properties.
 */
using System.Collections.Generic;

namespace online.common.services.cms.lobby
{
	public class FullLobbyDto
	{
		public long id { get; set; }
		public string name { get; set; }
		public string meta { get; set; }
		public Dictionary<string, string> content { get; set; }
	}
}
