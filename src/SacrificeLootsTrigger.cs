/*
 * Runs as an event step. When the sacrifice manager exists and reports sacrifice loot, it pushes a
 * loot result popup and claims that loot once the popup closes, then signals completion. Otherwise
 * it completes at once.
 */
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class SacrificeLootsTrigger : EventTrigger
{
    public override void Begin()
    {
        //if the screen doesn't have input enabled, re-enable it as we might need it for a screen push.
        if(!ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.EnableInput();
        }

        if(Singleton<SacrificeManager>.Exists && Singleton<SacrificeManager>.Instance.IsSacrificeLoot())
        {
			LootResultScreenPopup screen = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
			screen.InitializeScreen (Singleton<SacrificeManager>.Instance.UnclaimedSacrificeLoot, online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmv"));
			// Claiming and completion wait until the popup closes, and the manager is checked
			// again because it may no longer exist by then.
			screen.OnClose = delegate()
            {
                if(Singleton<SacrificeManager>.Exists)
                {
                    Singleton<SacrificeManager>.Instance.ClaimSacrificeLoot();
                }
                this.DispatchComplete();
            };
        }
        else
        {
            DispatchComplete();
        }        
    }
}
