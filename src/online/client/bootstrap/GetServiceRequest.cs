/*
 * A service request that defaults to GET unless the route's RhRoute names another method.
 */
namespace online.client.bootstrap
{
	public class GetServiceRequest<TReq, TResp> : ServiceRequest<TReq, TResp>
	{
		public GetServiceRequest(RequestFactory requestFactory, IServiceLogger logger)
			: base(requestFactory, logger, "GET")
		{
		}
	}
}
