using UnityEngine;
using BTree;

public class TutorialOverrideCurrencyValuesNode : BehaviourTreeNode
{
	public int softCurrency = -1;
	public int hardCurrency = -1;
	public bool enable = true;

    public TutorialOverrideCurrencyValuesNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

		//find the currency overlay to update
		CurrencyOverlayScreen overlayCurrencyScreen = ScreenManager.Instance.GetComponentInChildren<CurrencyOverlayScreen>(true);
		if(overlayCurrencyScreen != null)
		{
			GameObject currencyOverlayObject = overlayCurrencyScreen.gameObject;
			CurrencyOverlayOverride overlayOverride = currencyOverlayObject.GetComponent<CurrencyOverlayOverride>();
			//did we find the override component?
			if(overlayOverride == null)
			{
				//if we didn't find it, but we want to create it, create one
				if(enable == true)
				{
					overlayOverride = currencyOverlayObject.AddComponent<CurrencyOverlayOverride>();
				}
				//if we didn't find it, but we didn't want to create one (ie. disable one-shot) then do nothing)
				else
				{
					return STATUS.STATE_COMPLETE;
				}
			}
			
			if(enable == true)
			{
				//assign the values to override since we've got the object
				overlayOverride.SoftCurrencyOverride = softCurrency;
				overlayOverride.HardCurrencyOverride = hardCurrency;
			}
			else
			{
				//refresh the overlay values
				overlayCurrencyScreen.InvalidatePreviousValues();
				
				//destroy the component finally
				Object.Destroy(overlayOverride);
			}	
		}

		return STATUS.STATE_COMPLETE;

    }
}
