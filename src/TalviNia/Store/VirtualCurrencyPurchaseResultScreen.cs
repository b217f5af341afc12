using UnityEngine;

namespace TalviNia.Store
{
    // Shows how a virtual-currency purchase ended; its decorators fill it from the purchase flow's result.
    [RequireComponent(typeof(BlackcombPurchaseResultDecorator)), RequireComponent(typeof(VCBlackcombResultActionDecorator))]
    public class VirtualCurrencyPurchaseResultScreen : UIScreen
    {
        public void OnOKButtonClick()
        {
            PopMe();
        }
    }
}
