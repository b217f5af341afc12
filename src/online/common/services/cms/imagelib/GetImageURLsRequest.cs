/*
 * Empty GET to /cms/imagelib/urls; carries no RhAuthenticated mark.
 */
namespace online.common.services.cms.imagelib
{
	[RhRoute("/cms/imagelib/urls", "GET")]
	public class GetImageURLsRequest
	{
	}
}
