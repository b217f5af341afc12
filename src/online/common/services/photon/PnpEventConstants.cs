namespace online.common.services.photon
{
    /// <summary>
    ///     Names the test nodes use to play the game: messages sent to a pressed object, names of the
    ///     buttons they look for, and the player-prefs key of the gameplay speed.
    /// </summary>
    public static class PnpEventConstants
    {
        public const string PRESSED = "OnClick";
        public const string CLOSE_BUTTON = "OnClick";
        public const string OPEN_SCREEN = "OpenScreen";
        public const string POWER_UP_BUTTON = "PowerUp_Btn";
        public const string ACTION_BUTTON = "Action_Btn";
        public const string BC_CURRENT_GAMEPLAY_SPEED_INDEX = "BC_CURRENT_GAMEPLAY_SPEED_INDEX";
    }
}
