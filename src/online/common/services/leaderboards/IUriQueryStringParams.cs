namespace online.common.services.leaderboards
{
    /// <summary>
    /// Supports construction of a query string whose name/value(s) take the form:
    /// <code>matchType={compound matchType ID}&viewName={name of desired view config, e.g. "time_played_asc"}&viewValue={value(s) corresponding to said view config}</code>
    /// Clients desiring a leaderboard query with a specified view can either construct one manually or use a provided version of this interface.
    /// </summary>
    public interface IUriQueryStringParams
    {
        string matchType { get; }
        /// <summary>
        /// userIds is the only settable member, so it can be filled in after the other values are
        /// fixed.
        /// </summary>
        string[] userIds { get; set; }
        string[] reportMetaKeys { get; }
        string viewName { get; }
        string viewValue { get; }
        /// <summary>
        /// startRank and limit are plain ints; the interface sets no default or range for them.
        /// </summary>
        int startRank { get; }
        int limit { get; }
    }
}
