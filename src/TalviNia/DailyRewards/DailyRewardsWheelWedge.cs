using online.common.services.itemtx;
using online.common.services.rewardtable;
using UnityEngine;

namespace TalviNia.DailyRewards
{
    // One wedge of the daily rewards wheel: shows the item and quantity of a reward table entry.
    public class DailyRewardsWheelWedge : MonoBehaviour
    {
        public UILabel nameLabel;
        public UILabel quantityLabel;

        public RewardTableEntryDTO Reward { get; private set; }

        public void SetReward(RewardTableEntryDTO reward, ItemDefDTO itemDef)
        {
            Reward = reward;
            if (nameLabel != null)
            {
                nameLabel.text = itemDef != null ? itemDef.name : string.Empty;
            }
            if (quantityLabel != null)
            {
                quantityLabel.text = reward.quantity.ToString();
            }
        }
    }
}
