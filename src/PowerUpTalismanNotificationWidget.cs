/*
 * Shows a count badge for new items with tag 4 on a talisman power-up button inside a
 * TalismanInfoPanel. OnEnable finds the panel among its parents, pushes the panel's current view
 * model when updateOnEnable is set, and subscribes to the panel's configuration event and the
 * service's new-item event. Both paths end in SetupLabel, which toggles only the sprite and writes
 * the count as text.
 */
using UnityEngine;


public class PowerUpTalismanNotificationWidget : MonoBehaviour
{
    [SerializeField]
    private bool updateOnEnable = true;
    private UILabel label;
    private UISprite sprite;
    private TalismanInfoPanel infoPanel;
    private bool isSetUp;
    private const long itemDefTag = 4L;


    private void OnEnable()
    {
        this.label = base.GetComponentInChildren<UILabel>(true);
        this.sprite = base.GetComponentInChildren<UISprite>(true);
        // With no TalismanInfoPanel above this object, OnEnable stops here and no handlers are
        // attached.
        this.infoPanel = base.GetComponentInParent<TalismanInfoPanel>();

        if (this.infoPanel == null)
        {
            return;
        }

        if (this.updateOnEnable)
        {
            this.UpdateLabel(this.infoPanel.TalismanViewModel);
        }
            
        this.infoPanel.OnTalismanConfigured += this.UpdateLabel;

        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.onNewItemsUpdated += this.UpdateLabel;
        }
        
        // OnDisable removes the handlers only after this flag is set.
        isSetUp = true;
    }


    private void OnDisable()
    {
        if(isSetUp)
        {
            if (this.infoPanel != null)
            {
                this.infoPanel.OnTalismanConfigured -= this.UpdateLabel;
            }

            if (Singleton<NotificationService>.Exists)
            {
                Singleton<NotificationService>.Instance.onNewItemsUpdated -= this.UpdateLabel;
            }
        }
    }


    private void UpdateLabel(long tagId, int count)
    {
        // The new-item event is shared across tags, so only tag 4 updates this badge.
        if (tagId != itemDefTag)
        {
            return;
        }

        this.SetupLabel(count);
    }


    private void SetupLabel(int count)
    {
        this.sprite.gameObject.SetActive(count > 0);
        this.label.text = (count > 0) ? count.ToString() : string.Empty;
    }


    private void UpdateLabel(PlayerTalismanViewModel tModel)
    {
        // Cleared first so that a max-level talisman always ends with the badge hidden.
        this.SetupLabel(0);

        if (tModel.IsMaxLevel)
        {
            return;
        }

        int shouldShow = Singleton<NotificationService>.Instance.NumberOfNewItemsOfTag(itemDefTag);
        this.SetupLabel(shouldShow);
    }
}
