/*
 * Writes the talisman's level, with a MAX marker at max level. A null view model is logged and
 * skipped.
 */
using UnityEngine;

public class TalismanLevelDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] private UILabel levelLabel;
    #region ITalismanInfoDecorator implementation
    public void Decorate (PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if(viewModel==null)
        {
            GARLETORDebug.LogError($"field 'viewModel' not set.");        
            return;
        }
        // Example: level 7 of 10 shows "Lvl 7/10". At max level 10 it shows "Lvl 10 MAX".
        levelLabel.text = viewModel.IsMaxLevel ? string.Format("Lvl {0} MAX", viewModel.Level) : string.Format("Lvl {0}/{1}", viewModel.Level, viewModel.MaxLevel);
    }
    #endregion

}
