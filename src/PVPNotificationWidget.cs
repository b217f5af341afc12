/*
 * Shows a PVP badge with a count on a child sprite and label. The count comes from the
 * notification service's PVP defense history delta. UpdateLabel runs on enable when updateOnEnable
 * is set, and again whenever the service raises onPvpDefenseHistoryDeltaSeen. Components are
 * cached in Awake, so UpdateLabel must not run before Awake. The effects object is driven by the
 * service's in-game client flag rather than by the badge result.
 */
using UnityEngine;

public class PVPNotificationWidget : MonoBehaviour
{
    [SerializeField]
    private bool updateOnEnable;

    /// <summary>
    /// Optional, and may be left unassigned because UpdateLabel checks it for null before toggling
    /// it.
    /// </summary>
    [SerializeField, Tooltip("Effects object that is active when PVP tutorial is active, but not yet complete.")]
    private GameObject specialFX;

    private UILabel label;
    private UISprite sprite;


    private void Awake()
    {
        this.label = base.GetComponentInChildren<UILabel>(true);
        this.sprite = base.GetComponentInChildren<UISprite>(true);
    }


    private void OnEnable()
    {
        // Passing false means the badge can show on enable if the service still reports the delta
        // as unseen.
        if (this.updateOnEnable)
        {
            this.UpdateLabel(false);
        }

        if (Singleton<NotificationService>.Exists)
        {
            // The handler is attached only if the service already exists when the widget is
            // enabled, and OnDisable detaches it under the same check.
            Singleton<NotificationService>.Instance.onPvpDefenseHistoryDeltaSeen += this.UpdateLabel;
        }
    }


    private void OnDisable()
    {
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onPvpDefenseHistoryDeltaSeen -= this.UpdateLabel;
        }
    }


    private void UpdateLabel(bool hasSeen)
    {
        // If either child component is missing, nothing is toggled and the badge keeps its current
        // state.
        if (this.label == null || this.sprite == null)
        {
            return;
        }

        if (APVPMatchManager.IsPVPUnlocked())
        {
            if (Singleton<NotificationService>.Exists)
            {
                int numAttacks = Singleton<NotificationService>.Instance.GetPvpDefenseHistoryDelta();
                // All three conditions must hold, so a delta of 3 shows "3" only if neither the
                // service nor the event argument marks it seen; a delta of 0 never shows.
                bool shouldShow = (!Singleton<NotificationService>.Instance.GetPvpDefenseHistoryDeltaSeen() && !hasSeen && numAttacks > 0);

                if (this.specialFX != null)
                {
                    // The effects stay active until the service's client reports the PVP button as
                    // seen, whether or not the count badge is visible.
                    this.specialFX.SetActive(!Singleton<NotificationService>.Instance._inGameNotifClient.PvpBtnSeen);
                }

		        this.sprite.gameObject.SetActive(shouldShow);
		        this.label.gameObject.SetActive(shouldShow);

                // The text is written even when the badge is hidden, so a later show displays the
                // current count at once.
                this.label.text = (numAttacks > 0) ? numAttacks.ToString() : string.Empty;
            }
        }
        else
        {
		    this.sprite.gameObject.SetActive(false);
		    this.label.gameObject.SetActive(false);
        }
    }
}
