namespace blackcomb.common.services.eventRewards {
    using common;
    using global::common.x.tinyjson;

    public class BlackcombEventRewardDto {
        public BlackcombEventRewardDto() { }

        #region Fields

        public long id { get; set; }

        public string name { get; set; }

        /// <summary>
        ///     Used when pack contents are updated on the fly.
        /// </summary>
        public int version { get; set; }

        /// <summary>
        ///     Used by the client to sort offer stacks
        /// </summary>
        public int sequence { get; set; }

        /// <summary>
        ///     == 0 if any reward is available <br />
        ///     == 1 if they have to pick one
        /// </summary>
        public int selection { get; set; }

        public int    txProgramFormatVersion { get; set; }
        public string txProgram              { get; set; }

        /// <summary>
        ///     JSON serialized string map which stores image path dictionary
        /// </summary>
        public string imagePaths { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public string earnedDescription { get; set; }

        public string toEarnDescription { get; set; }

        public string highlightCountdown { get; set; }

        public string icon { get; set; }

        public string popupIcons { get; set; }

        public string meta { get; set; }

        #endregion
    }
}
