/*
 * Badge for completed daily challenges only: it refreshes on NotificationService's daily challenge
 * event and hides during incomplete mandatory tutorials or while IsDailyChallengeReset is true.
 * Otherwise it shows NumCompleteDailyChallenges when that count is above zero.
 */
using UnityEngine;

public class DailyChallengeNotificationWidget : MonoBehaviour
{
    UILabel label;
    UISprite sprite;

    [SerializeField] bool updateOnEnable = true;

    void Awake()
    {
        label = GetComponentInChildren<UILabel>(true);
        sprite = GetComponentInChildren<UISprite>(true);
    }

    void OnEnable()
    {
        // The subscription is made before the optional immediate refresh; if the service does not
        // exist, no listener is added on this enable.
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onDailyChallengeNotificationUpdate += UpdateLabel;
        }
        if (updateOnEnable)
        {
            UpdateLabel();
        }
    }

    void OnDisable()
    {
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onDailyChallengeNotificationUpdate -= UpdateLabel;
        }
    }

    public void UpdateLabel()
    {
        if (label == null || sprite == null)
            return;

        // Hide notifications while in tutorial
        BlackcombTutorialManager tutorial = null;
        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>() == true)
        {
            tutorial = ServiceLocator.Get<BlackcombTutorialManager>();
        }

        if (tutorial != null && tutorial.IsEnabled && tutorial.AreMandatoryTutorialsCompleted() == false)
        {
            sprite.gameObject.SetActive(false);
            label.gameObject.SetActive(false);
        }
        else
        {
            // Reset is checked before the count, so no count is shown while the reset flag is set.
            if (Singleton<NotificationService>.Instance.IsDailyChallengeReset)
            {
                sprite.gameObject.SetActive(false);
                label.gameObject.SetActive(false);
                return;
            }

            // Unlike the aggregate challenges badge, only daily challenges count here; e.g. 2
            // completed shows "2", and 0 hides the badge.
            int activeChallenges = Singleton<NotificationService>.Instance.NumCompleteDailyChallenges;

            if (activeChallenges > 0) 
            {
                sprite.gameObject.SetActive(true);
				label.gameObject.SetActive(true);
                label.text = activeChallenges.ToString();
            }
            else 
			{
				sprite.gameObject.SetActive(false);
                label.gameObject.SetActive(false);
            }
        }
    }
}
