using online.common;

namespace blackcomb.common.services.cheats
{
	/// <summary>
	/// Applies a user data script on the server (after a data sync changed the user's data).
	/// </summary>
	[RhRoute("/blackcombCheat", "POST")]
	public class BlackcombCheatRequest
	{
		public string script { get; set; }
		public string equipmentUsage { get; set; }
		public string transactionId { get; set; }
		public bool dataSync { get; set; }
	}
}
