using online.client.bootstrap;
using online.common.services.deeplink;

namespace online.client.services.deeplink
{
	/// <summary>
	/// Deeplink api client.
	/// </summary>
	public interface IDeepLinkClient 
	{
        /// <summary>
        /// Gets the click events.
        /// </summary>
        IServiceRequest<ClickResponse> Click (string userId);
	}
}
