/*
 * Plain data holder for a reward event: a name, a count and a max value, and a loot table name.
 */
namespace common.blackcomb_common_services.src.BlackcombEventChallenge {
    public class RewardEventInfo {
        public RewardEventInfo() { }

        #region Fields

        public string name { get; set; }

        public int count { get; set; }

        public int max { get; set; }

        public string loottable { get; set; }

        #endregion
    }
}
