/*
 * Shows the name of a talisman's effect by wrapping the view model's effect definition in a
 * TalismanEffectViewModel. A null view model is logged and ignored.
 */
using UnityEngine;

public class TalismanEffectDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] private UILabel effectLabel;
    #region ITalismanInfoDecorator implementation
    public void Decorate (PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if (viewModel == null)
        {
            GARLETORDebug.LogError($"field 'viewModel' not set.");
            return;
        }        
        var effectViewModel = new TalismanEffectViewModel(viewModel.EffectDefinition);
        effectLabel.text = effectViewModel.Name;
    }
    #endregion
}
