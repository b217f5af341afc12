/*
 * Posts a BlackcombCheatRequest to its route with the script and its flags in the body.
 */
using blackcomb.common.services.cheats;
using online.client.bootstrap;

namespace blackcomb.client.services.cheats
{
	public class CheatClient : AbstractServiceClient
	{
		public CheatClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
		}

		/// <summary>
		/// Returns the request handle at once, so the caller waits on it for the server's answer.
		/// </summary>
		public IRequestHandle Execute(string script, string equipmentUsage, string transactionId, bool dataSync)
		{
			return CreatePostServiceRequest<BlackcombCheatRequest>()
				.WithPostBody(new BlackcombCheatRequest
				{
					script = script,
					equipmentUsage = equipmentUsage,
					transactionId = transactionId,
					dataSync = dataSync
				})
				.Execute();
		}
	}
}
