namespace TalviNia.BentoIdentity
{
	public class IdentityFlowResult
	{
		public string debugReason;
	}
}
