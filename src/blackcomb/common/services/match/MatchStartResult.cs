/*
 * Match start result codes as strings equal to their names; each one also appears in
 * MatchEndResult with the same text.
 */
namespace blackcomb.common.services.match
{
	/// <summary>
	/// The result codes of a match start response.
	/// </summary>
	public static class MatchStartResult
	{
		public const string SUCCESS = "SUCCESS";
		public const string CONFIG_VAR_ID_INVALID = "CONFIG_VAR_ID_INVALID";
		public const string CONFIG_VAR_VALUE_INVALID = "CONFIG_VAR_VALUE_INVALID";
		public const string SERVER_UPDATE_NEWER_THAN_CLIENT = "SERVER_UPDATE_NEWER_THAN_CLIENT";
		public const string SERVER_UPDATE_OLDER_THAN_CLIENT = "SERVER_UPDATE_OLDER_THAN_CLIENT";
		public const string UNKNOWN_FAILURE = "UNKNOWN_FAILURE";
	}
}
