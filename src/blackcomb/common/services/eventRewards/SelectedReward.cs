/*
 * Pairs a reward choice index with its list of TxProgramParam entries, each an item definition id
 * with a quantity and a seconds value.
 */
namespace blackcomb.common.services.eventRewards {
    using common;
    using global::common.x.tinyjson;
    using System.Collections.Generic;

    public class SelectedReward {
        public SelectedReward() { }

        /// <summary>
        ///     0-indexed reward selection index. Invalid value is -1
        /// </summary>
        public int Selection { get; set; }

        public List<TxProgramParam> Reward { get; set; }
    }

    public class TxProgramParam {
        public TxProgramParam() { }
        public long ItemDefId { get; set; }
        public long Quantity  { get; set; }
        public long Seconds   { get; set; }
    }
}
