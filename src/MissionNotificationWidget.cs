/*
 * Mission badge that shows the sum of completed and new missions from NotificationService on a
 * child sprite and label, hidden when the sum is zero or while mandatory tutorials are incomplete.
 * It refreshes on onMissionNotificationUpdate while enabled, and once on enable when
 * updateOnEnable is set.
 */
using UnityEngine;

public class MissionNotificationWidget : MonoBehaviour
{
    UILabel label;
    UISprite sprite;

    [SerializeField] bool updateOnEnable = true;

    void Awake()
    {
        // Includes inactive children, so a hidden badge is still found.
        label = GetComponentInChildren<UILabel>(true);
        sprite = GetComponentInChildren<UISprite>(true);
    }

    void OnEnable()
    {
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onMissionNotificationUpdate += UpdateLabel;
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
            Singleton<NotificationService>.Instance.onMissionNotificationUpdate -= UpdateLabel;
        }
    }

    /// <summary>
    /// This is private, unlike in the other badge widgets, so refreshes come only from the event
    /// subscription and OnEnable.
    /// </summary>
    void UpdateLabel()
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
            // E.g. 1 completed and 2 new missions show "3".
            int newMissions = Singleton<NotificationService>.Instance.NumberOfCompletedMissions   
            + Singleton<NotificationService>.Instance.NumberOfNewMissions;

            if (newMissions > 0)
            {
                sprite.gameObject.SetActive(true);
                label.gameObject.SetActive(true);
                label.text = newMissions.ToString();
            }
            else
            {
                sprite.gameObject.SetActive(false);
                label.gameObject.SetActive(false);
            }
        }
    }
}
