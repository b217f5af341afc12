/*
 * A service request that defaults to POST unless the route's RhRoute names another method.
 */
namespace online.client.bootstrap
{
	public class PostServiceRequest<TReq, TResp> : ServiceRequest<TReq, TResp>
	{
		public PostServiceRequest(RequestFactory requestFactory, IServiceLogger logger)
			: base(requestFactory, logger, "POST")
		{
		}
	}
}
