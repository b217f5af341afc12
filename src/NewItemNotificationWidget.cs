/*
 * Marks new items on a UILabel by summing NotificationService's new-item counts over the
 * configured tags. For local items it shows either that number or GARLETORString.EMPTY. It
 * subscribes to no events: callers drive it through UpdateLabel(isLocal), and OnEnable calls that
 * with true only when updateOnEnable is set.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NewItemNotificationWidget : MonoBehaviour
{
    private UILabel label;
    /// <summary>
    /// Each tag is counted separately and the counts are summed; an empty list yields zero and
    /// hides the label.
    /// </summary>
    public List<string> tagsToCheck = new List<string>();
    public bool showNumberOfNewItems = false;

    NotificationService notifService;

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

    public void EnableLabel(bool isEnabled = true)
    {
		label.gameObject.SafeSetActive(isEnabled);
    }

    public void UpdateLabel(bool isLocal)
    { 
		// If the label or the service is unavailable, the label's visibility is left as it was.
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
                EnableLabel(false);
                return;
            }

			int totalItemNotifications = 0;

            for (int i = 0; i < tagsToCheck.Count; ++i)
			{
				totalItemNotifications += notifService.NumberOfNewItemsOfTag(tagsToCheck[i]);
			}

            // Non-local items never show the label, whatever the count.
            if (isLocal && totalItemNotifications > 0)
            {
                // When showNumberOfNewItems is off, the label acts as a plain marker with no
                // number.
                if (showNumberOfNewItems)
                {
                    label.text = totalItemNotifications.ToString();
                }
                else
                {
                    label.text = GARLETORString.EMPTY;
                }
                EnableLabel(true);
            }
            else
            {
                EnableLabel(false);
            }
		}	
    }
}
