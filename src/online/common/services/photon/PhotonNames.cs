namespace online.common.services.photon
{
    /// <summary>
    ///     Names the PvP team selection uses: localisation keys (each key is its own value) and the
    ///     match-start result it answers. SUCCESS is the result the selection meets with its start-error
    ///     popup (legitimacy cleared, back home): a banned player's.
    /// </summary>
    public static class PhotonNames
    {
        public const string DECK_TITLE = "DECK_TITLE";
        public const string REVENGE_TITLE = "REVENGE_TITLE";
        public const string REMATCH_TITLE = "REMATCH_TITLE";
        public const string SET_DECK_BUTTON = "SET_DECK_BUTTON";
        public const string PVPStartError = "PVPStartError";
        public const string PVPJobStartError = "PVPJobStartError";
        public const string MORE_TICKETS_CONFIRM_INFO = "MORE_TICKETS_CONFIRM_INFO";
        public const string NO_TICKETS_TITLE = "NO_TICKETS_TITLE";
        public const string MORE_TICKETS_BUTTON = "MORE_TICKETS_BUTTON";
        public const string CASH_SHOP_BUTTON_LABEL_NO_COST = "CASH_SHOP_BUTTON_LABEL_NO_COST";
        public const string SUCCESS = blackcomb.common.services.asyncpvp.AsyncPVPMatchStartResponse.Result.PlayerBanned;
    }
}
