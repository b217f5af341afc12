/*
 * Shows the number of new requests from the notification service on the attached UILabel. It hides
 * the label's object when there are none, or when a tutorial manager is enabled and its mandatory
 * tutorials are not completed. It updates when UpdateLabel is called, and also on enable if
 * updateOnEnable is set.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NewRequestsNotificationWidget : MonoBehaviour
{
    public bool updateOnEnable;

    private UILabel label;
    private NotificationService notifService;
    
    private bool NotifServiceInitialized
    {
        get
        {
            // Retries the singleton lookup on each access until one is found, then keeps it.
            if (notifService == null)
            {
                notifService = Singleton<NotificationService>.Instance;
            }
            return notifService != null;
        }
    }

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    void OnEnable()
    {
        if (updateOnEnable)
        {
            UpdateLabel();
        }
    }

	public void UpdateLabel()
    {
        // With no label or no service, the label is left unchanged.
        if (label != null && NotifServiceInitialized)
        {
            BlackcombTutorialManager tutorialManager = null;
            if(ServiceLocator.IsRegistered<BlackcombTutorialManager>())
            {
                tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
            }
            // A tutorial manager that is not registered counts the same as completed tutorials.
            if (tutorialManager == null || !tutorialManager.IsEnabled || tutorialManager.AreMandatoryTutorialsCompleted())
            {
                int numberOfRequests = notifService.NumberOfNewRequests();
                if (numberOfRequests > 0)
                {
                    label.text = numberOfRequests.ToString();
                    label.gameObject.SetActive(true);
                }
                else
                {
                    label.gameObject.SetActive(false);
                }
            }
            else
            {
                label.gameObject.SetActive(false);
            }
        }
    }
}
