namespace online.client.bootstrap
{
	/// <summary>
	/// A request answered on the client, without a call: Execute hands the given response to the
	/// success handlers (cached or offline answers).
	/// </summary>
	public class MockServiceRequest<TReq, TResp> : ServiceRequest<TReq, TResp>
	{
		private TResp mockResponse;

		public MockServiceRequest()
			: base(null, null, "POST")
		{
		}

		public MockServiceRequest<TReq, TResp> WithMockSuccess(TResp response)
		{
			mockResponse = response;
			return this;
		}

		public override bool PreExecuteCheck()
		{
			return true;
		}

		protected override void Send(float timeout)
		{
			OnHttpCallSuccess(null, null);
		}

		protected override TResp DecodeResponse(byte[] body)
		{
			return mockResponse;
		}
	}
}
