/*
 * GET to /deeplink/{ukey}/click; the ukey property fills that path token.
 */
namespace online.common.services.deeplink
{
	[RhRoute("/deeplink/{ukey}/click", "GET")]
	public class ClickRequest
	{
		public string ukey { get; set; }
	}
}
