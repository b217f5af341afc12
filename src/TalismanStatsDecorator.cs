/*
 * Writes one localized "Name: value" line for each of six stats and hides the label of any stat
 * that is zero or negative. It then enables the grid so it lays out only the labels still shown.
 */
using UnityEngine;

public class TalismanStatsDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] private UILabel hpVLabel;
    [SerializeField] private UILabel attackVLabel;
    [SerializeField] private UILabel defVLabel;
    [SerializeField] private UILabel apVLabel;
    [SerializeField] private UILabel mrVLabel;
    [SerializeField] private UILabel spVLabel;

    [SerializeField] private UIGrid statsGrid;

    public void Decorate (PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if (viewModel == null)
        {
            GARLETORDebug.LogError($"field 'viewModel' not set.");    
            return;
        }
        // Example: HP 120 gives "<localized Health>: 120". HP 0 gives an empty string, so
        // ConfigureLabel hides that label.
        ConfigureLabel(hpVLabel, viewModel.HP > 0 ? string.Format("{0}: {1}", TalviNia.LocManager.Instance.GetLocString("Health"), viewModel.HP) : string.Empty);
		ConfigureLabel(attackVLabel, viewModel.ATK > 0 ? string.Format("{0}: {1}", TalviNia.LocManager.Instance.GetLocString("ATK"), viewModel.ATK) : string.Empty);
		ConfigureLabel(defVLabel, viewModel.DEF > 0 ? string.Format("{0}: {1}", TalviNia.LocManager.Instance.GetLocString("Defense"), viewModel.DEF) : string.Empty);
		ConfigureLabel(apVLabel, viewModel.AP > 0 ? string.Format("{0}: {1}", TalviNia.LocManager.Instance.GetLocString("APT"), viewModel.AP) : string.Empty);
		ConfigureLabel(mrVLabel, viewModel.MR > 0 ? string.Format("{0}: {1}", TalviNia.LocManager.Instance.GetLocString("APD"), viewModel.MR) : string.Empty);
		ConfigureLabel(spVLabel, viewModel.SP > 0 ? string.Format("{0}: {1}", TalviNia.LocManager.Instance.GetLocString("SPT"), viewModel.SP) : string.Empty);

        // NOTE: We need to do this to make sure the grid reposition many elements
        statsGrid.enabled = true;        
    }

    /// <summary>
    /// A missing label is skipped. An empty text deactivates the label's object. Any other text
    /// activates the object and sets the text.
    /// </summary>
    public void ConfigureLabel(UILabel label, string labelText)
    {
        if (label == null)
            return;
        if (string.IsNullOrEmpty(labelText))
        {
            label.gameObject.SafeSetActive(false);
        }
        else
        {
            label.gameObject.SafeSetActive(true);
            label.text = labelText;
        }
    }
}
