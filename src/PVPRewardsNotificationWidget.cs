/*
 * Toggles a dot badge on a child sprite while the PVP rewards tab has not been seen. The check
 * only runs when no tutorial manager is registered, when it is disabled, or when its mandatory
 * tutorials are complete. UpdateLabel runs on enable when updateOnEnable is set, and again on the
 * service's onPvpRewardTabSeen event. The child label is always hidden, so this badge never shows
 * a number.
 */
using UnityEngine;


public class PVPRewardsNotificationWidget : MonoBehaviour
{
    [SerializeField]
    private bool updateOnEnable;

    private UILabel label;
    private UISprite sprite;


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

        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onPvpRewardTabSeen += this.UpdateLabel;
        }
    }


    private void OnDisable()
    {
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onPvpRewardTabSeen -= this.UpdateLabel;
        }
    }


    private void UpdateLabel()
    {
        if (this.label == null || this.sprite == null)
        {
            return;
        }

        BlackcombTutorialManager tutorialManager = null;
        // The tutorial manager is optional; if it is not registered, the widget treats the
        // tutorials as finished.
        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
        }

        if (tutorialManager == null || !tutorialManager.IsEnabled || tutorialManager.AreMandatoryTutorialsCompleted())
        {
            // If the service is missing here, both children keep whatever state they had before.
            if (Singleton<NotificationService>.Exists)
            {
                bool shouldShow = !Singleton<NotificationService>.Instance.HasSeenPvpRewardsTab();

		        this.sprite.gameObject.SetActive(shouldShow);
		        // Only the sprite carries this notification, so the label is forced off even when
		        // the badge shows.
		        this.label.gameObject.SetActive(false);
            }
        }
        else
        {
		    this.sprite.gameObject.SetActive(false);
		    this.label.gameObject.SetActive(false);
        }
    }
}
