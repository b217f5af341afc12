/*
 * Declares the authenticated POST exchange for reporting an error in a match; it sends the same
 * match id, command log, last frame hash and frame count as the match end request but no outcome
 * or stats, and its response holds only a result code.
 */
using online.common;

namespace blackcomb.common.services.asyncpvp
{
    [RhRoute ("/asyncPVPMatchError", "POST")]
    [RhAuthenticated]
    public class AsyncPVPMatchErrorRequest
    {
        public long matchId { get; set; }
        public string commandLogString { get; set; }
        public ulong lastFrameHash { get; set; }
        public int frameCount { get; set; }
    }

    public class AsyncPVPMatchErrorResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string FailureMatchNotFound = "Failure_Match_Not_Found";
            public const string FailureAlreadyReported = "Failure_Already_Reported";
        }

        public string result { get; set; }
    }
}
