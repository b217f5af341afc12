using UnityEngine;
using TalviNia;

/// <summary>
/// Set label from user def. This script is intended to be specified on components that are context sensitive/aware.
/// These components should be children to other objects that may handle and notify.
/// </summary>
[RequireComponent(typeof(UILabel))]
public partial class SetLabelFromUserDef : MonoBehaviour
{
    private UserDefContext context;						// user def context
	private UILabel label;								// label to update

	private void OnEnable()
	{
		label = GetComponent<UILabel>();
		context = GetComponentInParent<UserDefContext>();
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
				txt = context.Data.name;
				break;
			case Type.Level:
				txt = string.Format(LocManager.Instance.GetLocString(Localization.USER_LEVEL), context.Data.level);
				break;
			case Type.Cup:
				txt = context.Data.cup.ToString();
				break;
			case Type.Rank:
				if (context.Data.rank < 0)
				{
					txt = string.Format(LocManager.Instance.GetLocString(Localization.USER_RANK), Localization.NOT_APPLICABLE);
				}
				else
				{
					txt = string.Format(LocManager.Instance.GetLocString(Localization.USER_RANK), context.Data.rank + 1);
				}
				break;
		}
		label.text = txt;
		label.ResetAndUpdateAnchors();
	}
}
