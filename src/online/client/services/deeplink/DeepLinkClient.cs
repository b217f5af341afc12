/*
 * Builds a single GET request, Click, whose URI "ukey" token is filled with the argument. The
 * class adds nothing else to the base client.
 */
using online.client.bootstrap;
using online.common.services.deeplink;

// PROJECTNOTE client.services.  this code can't reference any client game types

namespace online.client.services.deeplink
{
    public class DeepLinkClient : AbstractServiceClient, IDeepLinkClient
    {
        public DeepLinkClient(RequestFactory requestFactory)
            : base(requestFactory)
        {
        }
        /// <summary>
        /// The ukey value is bound by token name, so it must match the "ukey" token in the
        /// request's URI.
        /// </summary>
        public IServiceRequest<ClickResponse> Click(string ukey)
        {
            return CreateGetServiceRequest<ClickRequest, ClickResponse>()
                .WithUriToken("ukey", ukey);
        }

        public static void ForcedLeanplumUpdate()
        {
        }
    }
}
