/*
 * On Start, sets the UILabel on the same object to the localized GACHA_GEM_INFO_DESC text, with
 * GEM replaced by the name of the interval reward definition for rewardType.
 */
extern alias online;
using Lornetro;
using TalviNia;
using UnityEngine;
using blackcomb.common.services.inventory;

[RequireComponent(typeof(UILabel))]
public partial class InfoGetNameForIntervalReward : MonoBehaviour
{
	void Start()
	{
		UILabel label = GetComponent<UILabel>();

		// description name via loc
		SimIntervalRewardDefinition intervalReward = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager, BlackcombOnlineManager.Instance.DataVersionProvider, (int)rewardType);

		label.text	= LocManager.Instance.GetSubstitutedLocString("GACHA_GEM_INFO_DESC", new string[]{"GEM"}, new object[]{intervalReward.name}, true);
	}
}
