/*
 * Plain data holders for the outcome of adding a pending purchase. A top-level Status string wraps
 * an ExternalPurchaseResult, which carries the external server's status, raw response body,
 * transaction id and status code.
 */
using DordaLia;

namespace online.common.services.iap
{
	public class AddPendingPurchaseResult
	{
		public AddPendingPurchaseResult ()
		{}

		public string Status { get; set; }
		public ExternalPurchaseResult Result { get; set; }
	}


	public class ExternalPurchaseResult
	{
		/// <summary>
		/// String values meant for status; the property is a plain string, so nothing restricts it
		/// to these four.
		/// </summary>
		static public class ExternalPurchaseStatus
		{
			public const string IN_PROGRESS = "IN_PROGRESS";
			public const string ERROR_EXTERNAL_REJECTION = "ERROR_EXTERNAL_REJECTION";
			public const string EXTERNAL_SERVER_ERROR = "EXTERNAL_SERVER_ERROR";
			public const string NO_RESPONSE_FROM_EXTERNAL_SERVER = "NO_RESPONSE_FROM_EXTERNAL_SERVER ";
		}

		public ExternalPurchaseResult() {}

		public string status { get; set; }
		public string responseBody { get; set; }
		public string externalTransactionId { get; set; }
		public string externalStatusCode { get; set; }
	}
}
