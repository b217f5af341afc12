/*
 * Image library entries keyed by name.
 */
using System.Collections.Generic;

namespace online.common.services.cms.imagelib
{
	public class GetImageURLsResponse
	{
		public Dictionary<string, ImageDTO> nameToInfo;
	}
}
