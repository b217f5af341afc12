/*
 * Result codes as string constants, each equal to its own name, so a response carries them as
 * plain text. The first five and the last also appear in MatchStartResult; the others concern
 * replays and hash checks of an ended match.
 */
namespace blackcomb.common.services.match
{
	/// <summary>
	/// The result codes of a match end response.
	/// </summary>
	public static class MatchEndResult
	{
		public const string SUCCESS = "SUCCESS";
		public const string CONFIG_VAR_ID_INVALID = "CONFIG_VAR_ID_INVALID";
		public const string CONFIG_VAR_VALUE_INVALID = "CONFIG_VAR_VALUE_INVALID";
		public const string SERVER_UPDATE_NEWER_THAN_CLIENT = "SERVER_UPDATE_NEWER_THAN_CLIENT";
		public const string SERVER_UPDATE_OLDER_THAN_CLIENT = "SERVER_UPDATE_OLDER_THAN_CLIENT";
		public const string MATCH_ALREADY_REPLAYED_AND_REPORTED = "MATCH_ALREADY_REPLAYED_AND_REPORTED";
		public const string MATCH_HAS_BEEN_REPLAYED = "MATCH_HAS_BEEN_REPLAYED";
		public const string MATCH_HASH_MISMATCH = "MATCH_HASH_MISMATCH";
		public const string MATCH_REPLAY_DID_NOT_GIVE_VALID_MATCH_OUTCOME = "MATCH_REPLAY_DID_NOT_GIVE_VALID_MATCH_OUTCOME";
		public const string UNKNOWN_FAILURE = "UNKNOWN_FAILURE";
	}
}
