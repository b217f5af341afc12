/*
 * Shows a PVP store badge when the player holds enough of item definition 3007 to afford the
 * cheapest PVP store item. It stays hidden once the store has been seen. Refresh happens only in
 * OnEnable, and only when updateOnEnable is set, because no event is subscribed. The lowest
 * catalog cost is computed once and cached in the instance for later refreshes.
 */
using UnityEngine;
using online.common.services.photon;


public class PVPStoreNotificationWidget : MonoBehaviour
{
    [SerializeField]
    private bool updateOnEnable;

    private UILabel label;
    private UISprite sprite;
    /// <summary>
    /// -1 marks the cost as not yet computed; the first eligible UpdateLabel fills it from the PVP
    /// store catalogs.
    /// </summary>
    private int lowestItemCost = -1;

    private void Awake()
    {
        label = base.GetComponentInChildren<UILabel>(true);
        sprite = base.GetComponentInChildren<UISprite>(true);
    }


    private void OnEnable()
    {
        if (updateOnEnable)
        {
            UpdateLabel();
        }
    }


    private void OnDisable()
    {
    }


    private void UpdateLabel()
    {
        // Returning early when the store is already seen leaves the badge in its previous state
        // instead of hiding it.
        if (this.label == null ||
            this.sprite == null ||
            Singleton<NotificationService>.Instance.HasSeenPvpStore())
        {
            return;
        }

        BlackcombTutorialManager tutorialManager = null;
        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
        }

        var numArenaTokens = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3007L);
        // Holding no instance of item 3007 counts the same as unfinished mandatory tutorials, and
        // both hide the badge.
        if (numArenaTokens != null && (tutorialManager == null || !tutorialManager.IsEnabled || tutorialManager.AreMandatoryTutorialsCompleted()))
        {
           int tokenCount = numArenaTokens.quantity;
           // The cached cost is reused by later refreshes of this instance, so catalog changes
           // after the first computation are not picked up.
           if (this.lowestItemCost < 0)
           {
               this.lowestItemCost = StoreHelper.GetLowestCostItemInCatalog (StoreHelper.GetPVPStoreCatalogs (), 
                   AuthenticatePhotonClientResponse.StopAllConnections ("★☆★✎✎✎✖◀✎◀◉◈❖◆◐◆", 6036));
            }

        	bool pvpStoreSeen = Singleton<NotificationService>.Instance.HasSeenPvpStore();
        	// For example, 40 tokens against a cheapest item of 40 shows the badge, while 39 hides
        	// it.
        	bool shouldShow = ( tokenCount >= this.lowestItemCost && !pvpStoreSeen );

		    this.sprite.gameObject.SetActive(shouldShow);
		    this.label.gameObject.SetActive(shouldShow);
        }
        else 
        {
		    this.sprite.gameObject.SetActive(false);
		    this.label.gameObject.SetActive(false);
        }
    }
}
