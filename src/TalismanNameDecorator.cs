/*
 * Puts the talisman's name into a label. A null view model is logged and leaves the label
 * unchanged.
 */
using UnityEngine;

public class TalismanNameDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    
    [SerializeField] private UILabel nameLabel;
    #region ITalismanInfoDecorator implementation
    public void Decorate (PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if (viewModel == null)
        {
            GARLETORDebug.LogError($"field 'viewModel' not set.");
            return;
        }        
        nameLabel.text = viewModel.Name;
    }
    #endregion

}
