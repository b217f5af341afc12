/*
 * Shows one day of an event reward calendar: its icon, either a day label or a countdown to the
 * next claim, and whether the reward is collected, current or important. Configure fills it from a
 * reward record, and clicking it opens a popup that describes the reward. When the timer runs out,
 * it calls the caller's callback and switches to the day label, and these handlers are removed
 * again on destroy.
 */
using System;
using UnityEngine;

public class EventRewardCalendarItem : MonoBehaviour
{
    [SerializeField] UITexture imgTexture;
    [SerializeField] UILabel dayLabel;
    [SerializeField] UITimer timer;
    [SerializeField] UIButton button;
    [SerializeField] GameObject emphasisSprite;
    [SerializeField] GameObject previouslyCollectedContainer;
    [SerializeField] GameObject collectedContainer;
    [SerializeField] GameObject idleFx;

    private blackcomb.common.services.eventRewards.BlackcombEventRewardDto rewardData;
    private Action onTimeUp;

    public void Configure(EventRewardType type, blackcomb.common.services.eventRewards.BlackcombEventRewardDto rewardData, bool isCollected, bool isCurrentReward, bool useTimer, Action onTimeUp, bool isImportant = false)
    {
        this.rewardData = rewardData;
        this.onTimeUp = onTimeUp;
        // If loading the icon fails, the error is logged and the rest of the setup still runs, so
        // the item appears without a new texture instead of staying half set up.
        try
        {
            var texture = Singleton<Lornetro.BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(rewardData.icon) as Texture;
            imgTexture.mainTexture = texture;
            imgTexture.MarkAsChanged();
        }
        catch (Exception e)
        {
            GARLETORDebug.LogError(e.Message);
        }

        emphasisSprite.SetActive(isImportant);

        ConfigureItemLabel(type, useTimer, onTimeUp);

        if (previouslyCollectedContainer != null)
        {
            previouslyCollectedContainer.SetActive(isCollected);
        }

        // Starts out not showing the collected marker; MarkCollected turns it on later.
        if (collectedContainer != null)
        {
            collectedContainer.SetActive(false);
        }

        if (idleFx != null)
        {
            idleFx.SetActive(isCurrentReward);
        }

        // Adds a click handler on every call, so an item that is configured again gets one more
        // handler each time.
        button.onClick.Add(new EventDelegate(OnItemClick));
    }

    void ConfigureItemLabel(EventRewardType type, bool useTimer, Action onTimeUp)
    {
        // Without a timer, neither the day label nor the timer is set, and the label keeps
        // whatever text it already had.
        if (timer != null)
        {
            if (useTimer)
            {
                dayLabel.gameObject.SetActive(false);
                timer.gameObject.SetActive(true);
                timer.TargetTime = Singleton<SpecialOffersManager>.Instance.EventRewardManager.GetNextAvailableClaimTime(type);
                // Both handlers are added here, so when time runs out the caller is told and the
                // label switches back to the day number.
                timer.OnTimeUp += onTimeUp;
                //Change text if timer time is up
                timer.OnTimeUp += ShowDayLabel;
            }
            else
            {
                ShowDayLabel();
            }
        }
    }

    void OnDestroy()
    {
        // Remove timer events
        if (timer != null)
        {
            // Uses the same delegates that were subscribed, so this item's handlers do not stay
            // attached to the timer.
            timer.OnTimeUp -= onTimeUp;
            timer.OnTimeUp -= ShowDayLabel;
        }
    }

    void ShowDayLabel()
    {
        // Puts the reward's sequence number into the "num" slot of the localized day text.
        dayLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString("ui_day", new string[] {"num" }, new object[] {rewardData.sequence}, true);
        timer.gameObject.SetActive(false);
    }

    void OnItemClick()
    {
        ScreenManager.Instance.PushScreen<IconConfirmPopup>()
            .Fill(
            rewardData.title,
            rewardData.toEarnDescription,
            "ui_btn_ok",
            rewardData.popupIcons);
    }

    public void MarkCollected()
    {
        if (collectedContainer != null)
        {
            collectedContainer.SetActive(true);
        }
    }
}
