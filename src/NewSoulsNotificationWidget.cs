/*
 * Badge on its own UILabel that totals new souls, new fragment types and unclaimed fragment
 * rewards from NotificationService. It has no event subscription, so it changes only when
 * UpdateLabel(isLocal) is called, including once with true on enable if updateOnEnable is set.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NewSoulsNotificationWidget : MonoBehaviour
{
    private UILabel label;
    NotificationService notifService;

    /// <summary>
    /// Caches the singleton on the first successful read; until then UpdateLabel returns without
    /// touching the label.
    /// </summary>
    bool NotifServiceInitialized 
    { 
        get
        {
            if (notifService == null) 
            {
                notifService = Singleton<NotificationService>.Instance;
            }
            return notifService != null;
        }
    }
    
    public bool updateOnEnable = false;
    
	private void Awake()
    {
        label = GetComponent<UILabel>();
    }

    private void OnEnable() 
    {
        if (updateOnEnable)
        {
            UpdateLabel(true);
        }
    }

    public void UpdateLabel(bool isLocal)
    { 
		if (label != null && NotifServiceInitialized)
		{
            // Hide notifications while in tutorial
            BlackcombTutorialManager tutorial = null;
            if (ServiceLocator.IsRegistered<BlackcombTutorialManager>() == true)
            {
                tutorial = ServiceLocator.Get<BlackcombTutorialManager>();
            }

            if (tutorial != null && tutorial.IsEnabled && tutorial.AreMandatoryTutorialsCompleted() == false)
            {
                // The label sits on this widget's own GameObject, so hiding it deactivates the
                // whole widget.
                label.gameObject.SetActive(false);
                return;
            }

			int totalNotifications = 0;

            // notifications for new souls
			totalNotifications += notifService.NumberOfNewSouls();

            // notifications for new fragments
			totalNotifications += notifService.NumberOfNewFragmentTypes();

            // notifications for unclaimed fragment rewards 
            totalNotifications += notifService.NumberOfNewFragmentClaims();

            // Non-local owners always hide the badge; for a local owner, e.g. 3 souls + 1 fragment
            // type + 2 claims shows "6", and a total of 150 shows "99+".
            if (totalNotifications > 0 && isLocal)
			{
                if (totalNotifications < 100)
                {
                    label.text = totalNotifications.ToString();
                }
                else
                {
                    label.text = "99+";
                }
				label.gameObject.SetActive(true);
			}
			else
			{
				label.gameObject.SetActive(false);
			}
		}	
    }
}
