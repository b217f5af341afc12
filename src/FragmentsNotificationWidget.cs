/*
 * Shows the number of fragment notifications, new fragment types plus unclaimed fragment rewards,
 * on a UILabel on the same GameObject. It hides that object when there are none or while mandatory
 * tutorials are incomplete. Refreshes come from NotificationService's onFragmentUpdate, subscribed
 * while enabled, and optionally once on enable.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class FragmentsNotificationWidget : MonoBehaviour
{
    UILabel label;
    NotificationService notifService;

    /// <summary>
    /// Fetches and caches the singleton instance on first use; while it is unavailable, UpdateLabel
    /// does nothing.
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

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    void OnEnable()
    {
        // Here the immediate refresh runs before the subscription, the reverse of the order used
        // by the child-badge widgets.
        if (updateOnEnable)
        {
            UpdateLabel();
        }

        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onFragmentUpdate += UpdateLabel;
        }
    }

    void OnDisable()
    {
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onFragmentUpdate -= UpdateLabel;
        }
    }

    public void UpdateLabel()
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
                // The label sits on this widget's own GameObject, so hiding it also disables this
                // component, which runs OnDisable and drops the onFragmentUpdate subscription
                // until something reactivates the object.
                label.gameObject.SetActive(false);
                return;
            }

            var totalFragmentNotifications = 0;

            // notifications for new fragments
            totalFragmentNotifications += notifService.NumberOfNewFragmentTypes();

            // notifications for unclaimed fragment rewards
            totalFragmentNotifications += notifService.NumberOfNewFragmentClaims();

            if (totalFragmentNotifications > 0)
            {
                // Counts of 100 or more display as "99+"; e.g. 7 shows "7".
                label.text = (totalFragmentNotifications < 100) ? totalFragmentNotifications.ToString() : "99+";
                label.gameObject.SetActive(true);
            }
            else
            {
                label.gameObject.SetActive(false);
            }
        }
    }
}
