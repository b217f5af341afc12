// Stand-in for Photon's ExitGames.Client.Photon.OperationResponse: the answer to an operation, 0 being success.
namespace ExitGames.Client.Photon
{
	public class OperationResponse
	{
		public byte OperationCode;

		public short ReturnCode;

		public string DebugMessage;
	}
}
