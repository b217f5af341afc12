namespace online.common.services.matches
{
    /// <summary>
    /// A representation of a user's exit submission for a given map.
    /// </summary>
    public interface IMatchParticipantResult
    {
        /// <summary>
        /// Snake-case names. The user id is a long here, whereas the leaderboard calls take user
        /// ids as strings.
        /// </summary>
        long user_id { get; }
        Stat[] stats { get;  }
    }
}
