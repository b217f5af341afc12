/*
 * Hands the view model to an assigned TalismanView so it can configure itself. A null view model
 * is logged and ignored.
 */
using UnityEngine;

public class TalismanViewDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] private TalismanView talismanView;
    #region ITalismanInfoDecorator implementation
    public void Decorate (PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if (viewModel == null)
        {
            GARLETORDebug.LogError($"field 'viewModel' not set.");
            return;
        }        
        if(talismanView != null)
            talismanView.Configure(viewModel);
    }
	#endregion
}
