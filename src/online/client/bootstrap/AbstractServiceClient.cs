/*
 * Gives service clients factories for typed GET and POST requests that share one RequestFactory;
 * the request DTO's RhRoute attribute decides the route and the method actually sent. The
 * overloads without a logger pass null, so each request falls back to the factory's logger.
 */
namespace online.client.bootstrap
{
	/// <summary>
	/// Base of the service clients: makes requests whose route comes from the request DTO's RhRoute.
	/// </summary>
	public abstract class AbstractServiceClient
	{
		public readonly RequestFactory requestFactory;

		protected AbstractServiceClient(RequestFactory requestFactory)
		{
			this.requestFactory = requestFactory;
		}

		protected IServiceLogger Logger
		{
			// Falls back to NullServiceLogger when the factory or its logger is null, so
			// subclasses can log without checks.
			get { return requestFactory != null && requestFactory.Logger != null ? requestFactory.Logger : NullServiceLogger.Instance; }
		}

		protected IServiceRequest<TResp> CreatePostServiceRequest<TReq, TResp>()
		{
			return new PostServiceRequest<TReq, TResp>(requestFactory, null);
		}

		protected IServiceRequest<TResp> CreatePostServiceRequest<TReq, TResp>(IServiceLogger logger)
		{
			return new PostServiceRequest<TReq, TResp>(requestFactory, logger);
		}

		protected IServiceRequest<TResp> CreateGetServiceRequest<TReq, TResp>()
		{
			return new GetServiceRequest<TReq, TResp>(requestFactory, null);
		}

		protected IServiceRequest CreatePostServiceRequest<TReq>()
		{
			return new ServiceRequestWithoutResponse<object>(CreatePostServiceRequest<TReq, object>());
		}
	}
}
