using UnityEngine;
using TalviNia;

/// <summary>
/// Set label from reward def. This script is intended to be specified on components that are context sensitive/aware.
/// These components should be children to other objects that may handle and notify
/// labels, sprites and elements to the game display.
/// </summary>
[RequireComponent(typeof(UILabel))]
public partial class SetLabelFromRewardDef : MonoBehaviour
{
    private RewardDefContext context;						// reward def context
	private UILabel label;									// Label to update

	private void OnEnable()
	{
		 label = GetComponent<UILabel>();
		 context = GetComponentInParent<RewardDefContext>();
		 context.DataChanged += HandleDataChanged;			// hook the event
		 HandleDataChanged();
	}

	private void OnDisable()
	{
		 context.DataChanged -= HandleDataChanged;			// drop event for memory efficiency
	}

	private void HandleDataChanged()
	{
		if (context.Data != null)
		{
			UpdateLabel();
		}
	}

	private void UpdateLabel()
	{
		string txt = string.Empty;
		switch (type)
		{
			case Type.Name:
				txt = LocManager.Instance.GetLocString(context.Data.name);
				break;
			case Type.Rank:
				txt = string.Format(Localization.REWARD_NEEDED_RANK,
                                   context.Data.rankNeeded.ToString("#,#"));
				break;
			case Type.Cup:
				txt = context.Data.cupNeeded.ToString();
				break;
		}

		label.text = txt;
	}
}
