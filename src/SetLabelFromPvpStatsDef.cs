/*
 * Fills a UILabel with one PvP stat from the nearest parent PvpStatsDefContext and keeps it
 * current. OnEnable finds the context, subscribes to DataChanged and refreshes at once; OnDisable
 * unsubscribes. UpdateLabel uses labelType to pick the field and categoryType to pick the row in
 * models. It writes either the value or a "not recorded" string, and tints the label with the
 * context's highlight or lowlight color from that field's highlight flag. Only on the Current row,
 * ChangeState then compares Current with LastWeek and sets sCollection to Up, Same or Down.
 */
using UnityEngine;
using TalviNia;

/// <summary>
/// Set label from pvp stats definition. Intended to reset labels based on a value and also update the color of the label.
/// </summary>
[RequireComponent(typeof(UILabel))]
public partial class SetLabelFromPvpStatsDef : MonoBehaviour
{
    /// <summary>
    /// Read only when categoryType is Current, so it must be assigned for those labels.
    /// </summary>
    public StateCollection sCollection;						// state collection
	private PvpStatsDefContext context;						// PvP stats def context
	private UILabel label;									// label to update

	/// <summary>
	/// Label and context are fetched again on every enable, so moving the object under another
	/// context takes effect the next time it is enabled. There must be a PvpStatsDefContext in a
	/// parent, or the subscription throws.
	/// </summary>
	private void OnEnable()
	{
        label = GetComponent<UILabel>();
		context = GetComponentInParent<PvpStatsDefContext>();
		context.DataChanged += HandleDataChanged;			// hook the event
		// The immediate call is needed because the context setter raises DataChanged only when
		// Data changes, so data assigned before this enable would otherwise never be shown.
		HandleDataChanged();
	}

	private void OnDisable()
	{
		// Unsubscribes from the same context that OnEnable found.
		context.DataChanged -= HandleDataChanged;			// drop event for memory efficiency
	}

	private void HandleDataChanged()
	{
		// With no data the label keeps whatever text and color it had before.
		if (context.Data != null)
		{
			UpdateLabel();
		}
	}

	private void UpdateLabel()
	{
		string txt = string.Empty;

		// A labelType outside these five cases leaves txt empty, which clears the label.
		switch (labelType)
		{
			case LabelType.Points:
				// The model constructor sets vp to -1, so any negative value means unset.
				if (context.Data.models[(int)categoryType].vp < 0)
				{
					txt = Localization.PVP_CUP_NOT_RECORDED;
				}
				else
				{
					txt = context.Data.models[(int)categoryType].vp.ToString();
				}
				if (context.Data.models[(int)categoryType].vpHighlight)
				{
					label.color = context.highlightColor;
				}
				else
				{
					label.color = context.lowlightColor;
				}
				break;
			case LabelType.Tier:
				if (context.Data.models[(int)categoryType].tier < 0)
				{
					txt = Localization.PVP_TIER_NOT_RECORDED;
				}
				else
				{
					// tierName is a localization key; GetTierName gives an empty key when the tier
					// id is outside the reward data list.
					txt = LocManager.Instance.GetLocString(context.Data.models[(int)categoryType].tierName);
				}
				if (context.Data.models[(int)categoryType].tierHighlight)
				{
					label.color = context.highlightColor;
				}
				else
				{
					label.color = context.lowlightColor;
				}
				break;
			case LabelType.Rank:
				// Rank is stored as the incoming rank + 1, so an unset -1 stays -1 and an incoming
				// -1 becomes 0; checking <= 0 covers both cases.
				if (context.Data.models[(int)categoryType].rank <= 0)
				{
					txt = Localization.PVP_RANK_NOT_RECORDED;
				}
				else
				{
					// Uses group separators, e.g. 12345 shows as "12,345" in cultures that use
					// commas.
					txt = context.Data.models[(int)categoryType].rank.ToString("#,#");
				}
				if (context.Data.models[(int)categoryType].rankHighlight)
				{
					label.color = context.highlightColor;
				}
				else
				{
					label.color = context.lowlightColor;
				}
				break;
			case LabelType.AtkWLRatio:
				if (context.Data.models[(int)categoryType].atkWLRatio < 0)
				{
					txt = Localization.PVP_WL_NOT_RECORDED;
				}
				else
				{
					// The ratio is shown as a percentage with up to two decimals, followed by the
					// win and match counts. Example: 7 wins of 12 gives 0.58333, shown as
					// "58.33%".
					txt = new System.Text.StringBuilder().Append(Localization.WIN_CUP_PROGRESS).Append((context.Data.models[(int)categoryType].atkWLRatio * 100).ToString("0.##")).Append("%\n\n")
                                                        .Append(Localization.WIN_CUP_CURRENT).Append(context.Data.models[(int)categoryType].atkWins).Append("\n")
                                                        .Append(Localization.WIN_CUP_MATCHES).Append(context.Data.models[(int)categoryType].atkTotal).Append("\n").ToString();
				}
				if (context.Data.models[(int)categoryType].atkWLHighlight)
				{
					label.color = context.highlightColor;
				}
				else
				{
					label.color = context.lowlightColor;
				}
				break;
			case LabelType.DefWLRatio:
				if (context.Data.models[(int)categoryType].defWLRatio < 0)
				{
					txt = Localization.PVP_WL_NOT_RECORDED;
				}
				else
				{
					txt = new System.Text.StringBuilder().Append(Localization.DEFEND_CUP_PROGRESS).Append((context.Data.models[(int)categoryType].defWLRatio * 100).ToString("0.##")).Append("%\n\n")
                                                         .Append(Localization.DEFEND_CUP_CURRENT).Append(context.Data.models[(int)categoryType].defWins).Append("\n")
                                                         .Append(Localization.DEFEND_CUP_MATCHES).Append(context.Data.models[(int)categoryType].defTotal).Append("\n").ToString();
				}
				if (context.Data.models[(int)categoryType].defWLHighlight)
				{
					label.color = context.highlightColor;
				}
				else
				{
					label.color = context.lowlightColor;
				}
				break;
		}
		// Text is assigned once after the switch, so every branch only has to build txt.
		label.text = txt;
        // Trend state is only computed for the Current row, because it compares that row with
        // LastWeek.
        if (categoryType == PvpStatsDefinition.PvpStatsViewModel.Type.Current)
        {
            ChangeState();
        }
	}

    private void ChangeState()
    {
		switch (labelType)
		{
			case LabelType.Points:
				// A LastWeek value of -1 is the constructor's unset value and counts as Up.
				// Example: a current vp of 120 against a LastWeek vp of 150 gives Down.
				if ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].vp == -1) ||
					(context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].vp > context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].vp))
				{
					sCollection.SetState(StateCollection.States.Up, false);
				}
				else if (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].vp == context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].vp)
				{
					sCollection.SetState(StateCollection.States.Same, false);
				}
				else
				{
					sCollection.SetState(StateCollection.States.Down, false);
				}
				break;
			case LabelType.Tier:
				if ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].tier == -1) ||
				   (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].tier > context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].tier))
				{
					sCollection.SetState(StateCollection.States.Up, false);
				}
				else if (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].tier == context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].tier)
				{
					sCollection.SetState(StateCollection.States.Same, false);
				}
				else
				{
					sCollection.SetState(StateCollection.States.Down, false);
				}
				break;
			case LabelType.Rank:
				// A lower rank is better. Up needs a current rank above 0 and a LastWeek rank that
				// is unset or larger. Same covers equal ranks or both ranks <= 0. Example: current
				// 0 with LastWeek 5 fails both tests and gives Down.
				if ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].rank > 0) && ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].rank == -1) ||
				   (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].rank < context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].rank)))
				{
					sCollection.SetState(StateCollection.States.Up, false);
				}
				else if (((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].rank <= 0) && ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].rank <= 0))) ||
						(context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].rank == context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].rank))
				{
					sCollection.SetState(StateCollection.States.Same, false);
				}
				else
				{
					sCollection.SetState(StateCollection.States.Down, false);
				}
				break;
			case LabelType.AtkWLRatio:
				// Same rule as points, using the attack win ratio, where -1 is the constructor's
				// unset value.
				if ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].atkWLRatio == -1) ||
				   (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].atkWLRatio > context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].atkWLRatio))
				{
					sCollection.SetState(StateCollection.States.Up, false);
				}
				else if (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].atkWLRatio == context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].atkWLRatio)
				{
					sCollection.SetState(StateCollection.States.Same, false);
				}
				else
				{
					sCollection.SetState(StateCollection.States.Down, false);
				}
				break;
			case LabelType.DefWLRatio:
				// Same rule as points, using the defense win ratio.
				if ((context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].defWLRatio == -1) ||
				   (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].defWLRatio > context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].defWLRatio))
				{
					sCollection.SetState(StateCollection.States.Up, false);
				}
				else if (context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.Current].defWLRatio == context.Data.models[(int)PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek].defWLRatio)
				{
					sCollection.SetState(StateCollection.States.Same, false);
				}
				else
				{
					sCollection.SetState(StateCollection.States.Down, false);
				}
				break;
		}
    }
}
