// Stand-ins for Photon LoadBalancing's codes (ExitGames.Client.Photon.LoadBalancing): the events, event parameters,
// operations and return codes that its client hands on.
namespace ExitGames.Client.Photon.LoadBalancing
{
	public static class EventCode
	{
		public const byte Join = 255;
		public const byte Leave = 254;
	}

	public static class ParameterCode
	{
		public const byte ActorNr = 254;
		public const byte Data = 245;
	}

	public static class OperationCode
	{
		public const byte Leave = 254;
		public const byte CreateGame = 227;
		public const byte JoinGame = 226;
		public const byte JoinRandomGame = 225;
	}

	public static class ErrorCode
	{
		public const short Ok = 0;
		public const short GameIdAlreadyExists = 32766;
		public const short GameFull = 32765;
		public const short GameDoesNotExist = 32758;
		public const short NoRandomMatchFound = 32760;
	}
}
