using System;
using common.x.systemex;
using online.client.bootstrap;
using online.client.services.accounts;
using online.common;
using online.common.services.healthcheck;

namespace online.client.services.healthcheck
{
	/// <summary>
	/// Asks the server whether this client may play, and keeps the server's clock and CDN
	/// addresses from its answer.
	/// </summary>
	public class HealthCheckClient : AbstractServiceClient, IHealthCheckClient, IServerDateTimeProvider, ICdnProvider
	{
		private readonly IAccountsClient _accountsClient;
		private readonly IUtcDateTimeProvider _dateTimeProvider;
		private TimeSpan? _serverOffset;

		public HealthCheckClient(IAccountsClient accountsClient, IUtcDateTimeProvider dateTimeProvider, RequestFactory requestFactory)
			: base(requestFactory)
		{
			_accountsClient = accountsClient;
			_dateTimeProvider = dateTimeProvider ?? new UtcDateTimeProvider();
		}

		public HealthCheckResponse HealthCheck { get; private set; }

		public bool InitComplete
		{
			get { return HealthCheck != null; }
		}

		public IServiceRequest<HealthCheckResponse> CheckServerHealth(ClientType clientType, string clientVersion, string userId)
		{
			return CreatePostServiceRequest<HealthCheckRequest, HealthCheckResponse>()
				.WithPostBody(new HealthCheckRequest
				{
					clientType = clientType.ToString(),
					clientVersion = clientVersion,
					userId = userId ?? (_accountsClient != null ? _accountsClient.nextUserId : null)
				})
				.WithSuccessHandler(resp =>
				{
					HealthCheck = resp;
					if (resp != null && resp.serverTime != default(DateTime))
					{
						_serverOffset = resp.serverTime.ToUniversalTime() - _dateTimeProvider.UtcNow;
					}
				});
		}

		/// <summary>
		/// The server's time now, from the offset of its clock at the last health check (the
		/// device's clock until the first one).
		/// </summary>
		public DateTime? ProjectedServerTime
		{
			get { return _dateTimeProvider.UtcNow + (_serverOffset ?? TimeSpan.Zero); }
		}

		public DateTime UtcServerNow
		{
			get { return ProjectedServerTime.Value; }
		}

		public string CDN
		{
			get { return HealthCheck != null ? HealthCheck.cdn : null; }
		}

		public string CDNs
		{
			get { return HealthCheck != null ? HealthCheck.cdns : null; }
		}
	}
}
