// Stand-in for the Leanplum SDK's LeanplumSDK.Leanplum.
namespace LeanplumSDK
{
	public static class Leanplum
	{
		// No push service is reached from here, so there is no sender id.
		public const string LeanplumGcmSenderId = "";
	}
}
