namespace online.client.bootstrap
{
	public class DeleteServiceRequest<TReq, TResp> : ServiceRequest<TReq, TResp>
	{
		public DeleteServiceRequest(RequestFactory requestFactory, IServiceLogger logger)
			: base(requestFactory, logger, "DELETE")
		{
		}
	}
}
