/*
 * Shows an event's reward calendar. Configure pulls the event's reward list from the event reward
 * manager, builds one calendar item per reward through the generator callback, fills the title,
 * star row, countdown and final-reward panel, then sets up the single button. The button either
 * claims the current reward or closes the screen, depending on whether a claim is available at
 * that moment. A claim goes through the manager with success and failure callbacks: success plays
 * a timed collect sequence and opens a loot popup, while failure shows an error popup that can
 * retry. OnClose undoes the setup and runs the close action once.
 */
using Lornetro;
using online.common.services.photon;
using TalviNia;
using TalviNia.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using blackcomb.common.services.eventRewards;
using online.common.services.itemtx;

public class EventRewardCalendarScreen : BlackcombScreen, IPopUpManager
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descLabel;
    [SerializeField]
    private UILabel countDownLabel;
    [SerializeField]
    private UITexture splashTexture;
    [SerializeField]
    private UILabel finalRewardTitle;
    [SerializeField]
    private UILabel finalRewardDesc;
    [SerializeField]
    private UISprite[] stars;
    [SerializeField]
    private UIGrid starGrid;
    [SerializeField]
    private UIButton claimBtn;
    [SerializeField]
    private UILabel btnLabel;

    [SerializeField]
    [Tooltip("Gameobject that is enabled when you click claim.")]
    private GameObject onClaimFx;
    [SerializeField]
    private GameObject btnIdleFx;

    [SerializeField]
    private UIGrid elementGrid;
    [SerializeField]
    private UIArray rewardItemGenerator;
    /// <summary>
    /// Rebuilt by Configure with one slot per reward and filled by ConfigureEventReward at index
    /// sequence minus one, so sequences are expected to run from 1 to the reward count.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private EventRewardCalendarItem[] calendarItems;

    [SerializeField]
    [Tooltip("Gameobject with special server loop effects that is cloned for current reward.")]
    private GameObject serverLoopFx;
    [SerializeField]
    private GameObject claimBtnAudio;
    [SerializeField]
    private GameObject okBtnAudio;

    /// <summary>
    /// Seconds between claim success and marking the item collected; lootPopupDelay is the further
    /// wait before the loot popup, so with the defaults the popup appears about 2.7 seconds after
    /// success.
    /// </summary>
    [SerializeField]
    private float markCollectedDelay = 1.2f;
    [SerializeField]
    private float lootPopupDelay = 1.5f;

    System.Action onClose;

    private EventRewardType type;

    /// <summary>
    /// Created only when a current, uncollected reward exists; the claim path shows it while the
    /// server request is in flight.
    /// </summary>
    GameObject serverLoopFxClone;

    public void Configure(EventRewardType type)
    {
        this.type = type;

        List<BlackcombEventRewardDto> rewards = SpecialOffersManager.Instance.EventRewardManager.GetEventRewardData(type);
        // With no rewards the screen removes itself and nothing else is set up, so the currency
        // overlay is not hidden.
        if (rewards == null || rewards.Count <= 0) {
            ScreenManager.Instance.PopScreen<EventRewardCalendarScreen>();
            return;
        }

        calendarItems = new EventRewardCalendarItem[rewards.Count];

        string titleLocKey = SpecialOffersManager.Instance.EventRewardManager.GetEventTitleLocKey(type);
        string locKey = SpecialOffersManager.Instance.EventRewardManager.GetEventDescriptionTitle(type);
        titleLabel.text = LocManager.Instance.GetLocString(titleLocKey);
        descLabel.text = LocManager.Instance.GetLocString(locKey);

        serverLoopFx.SetActive(false);

        // Generate calls ConfigureEventReward for each reward, and that callback writes into
        // calendarItems, so the array must be sized before this call.
        rewardItemGenerator.Generate(rewards, ConfigureEventReward);
        elementGrid.Reposition();

        SelectedReward selectedReward = SpecialOffersManager.Instance.EventRewardManager.GetEventFinalSelectedReward(type);
        BlackcombEventRewardDto finalReward = SpecialOffersManager.Instance.EventRewardManager.GetEventFinalSelectedRewardDto(type);
        // The final reward's first param is taken as the character whose star level drives the
        // star row; if it is not an item definition the stars keep their previous visibility.
        TxProgramParam selectedCharacter = selectedReward.Reward.FirstOrDefault();

        SimDataTypes simObjectType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetDataTypeFromId((uint)selectedCharacter.ItemDefId);
        SimTunableObject selectedCharacterReward = GameLoader.DataManager.GetTunableObjectOfType(simObjectType, (int)selectedCharacter.ItemDefId, 1);
        SimItemDefinition itemDef = selectedCharacterReward as SimItemDefinition;
        if (itemDef != null) {
            for (int i = 0; i < stars.Length; i++) {
                // Shows the first starLevel stars, e.g. starLevel 3 with five sprites shows
                // indices 0 to 2.
                stars[i].gameObject.SetActive( i < itemDef.starLevel);
            }
        }
        starGrid.Reposition();

        BlackcombEventRewardDto current = SpecialOffersManager.Instance.EventRewardManager.GetCurrentReward(type);
        // Number of rewards left before the final one, e.g. final sequence 7 and current sequence
        // 4 give 3, which is substituted into the countdown text.
        int remainingRewards = finalReward.sequence - current.sequence;
        countDownLabel.text = LocManager.Instance.GetSubstitutedLocString(current.highlightCountdown, new string[] { AuthenticatePhotonClientResponse.StopAllConnections("⛒⚍⚕⚙⚃⚘⚂⚋", 9974) }, new object[] { remainingRewards }, true);

        finalRewardTitle.text = LocManager.Instance.GetLocString(finalReward.title);
        finalRewardDesc.text = LocManager.Instance.GetLocString(finalReward.description);
        // A failed splash load is only logged and the previous texture stays, so the rest of the
        // screen still configures.
        try {
            Texture texture = BlackLoadingAirLocks.Instance.GetAssetIntoMainActiveAirlock(finalReward.imagePaths) as Texture;
            splashTexture.mainTexture = texture;
            splashTexture.MarkAsChanged();
        }
        catch (Exception exception) {
            GARLETORDebug.LogError(exception.Message);
        }

        ConfigureButton();

        ScreenManager.Instance.HideScreenOverlay< CurrencyOverlayScreen>();
    }

    /// <summary>
    /// Also called from OnTimerExpire, so the label and idle effect switch to the claim state once
    /// the current reward's timer ends.
    /// </summary>
    private void ConfigureButton()
    {
        bool available = SpecialOffersManager.Instance.EventRewardManager.IsRewardAvailableForClaim(type);

        EventDelegate.Add(claimBtn.onClick, this.OnButtonClick);
        btnLabel.text = LocManager.Instance.GetLocString(available ? AuthenticatePhotonClientResponse.StopAllConnections("ᶟᶈᶅᶙᶖᶛᶓᶗ", 7642) : StringConstants.LOC_OK);
        btnIdleFx.SetActive(available);
    }

    private void ConfigureEventReward(BlackcombEventRewardDto rewardDto, GameObject rewardObject)
    {
        EventRewardCalendarItem calendarItem = rewardObject.GetComponent<EventRewardCalendarItem>();

        bool collected = SpecialOffersManager.Instance.EventRewardManager.HasRewardBeenCollected(type, rewardDto.sequence);
        bool current = SpecialOffersManager.Instance.EventRewardManager.IsCurrentReward(rewardDto.sequence); 
        // The loop effect is cloned under the current reward only while it is still unclaimed, and
        // stays hidden until a claim starts.
        if (current && !collected) {
            serverLoopFxClone = NGUITools.AddChild(calendarItem.gameObject, serverLoopFx);
            serverLoopFxClone.SetActive(false);
        }
        // The timer runs only on the current reward and only while it cannot yet be claimed; e.g.
        // with 7 rewards, sequence 7 maps to index 6 and is the final item.
        bool shouldStartTimer = !SpecialOffersManager.Instance.EventRewardManager.IsRewardAvailableForClaim(type) && current;
        int index = GetCalendarItemIndexFromSequence(rewardDto.sequence);
        bool isFinal = (index == calendarItems.Length - 1);
        calendarItem.Configure(type, rewardDto, collected, current, shouldStartTimer, OnTimerExpire, isFinal);
        calendarItems[index] = calendarItem;
    }

    private void OnTimerExpire()
    {
        ConfigureButton();
    }

    private int GetCalendarItemIndexFromSequence(int sequence)
    {
        // Sequence from dto starts at 1.
        return sequence - 1;
    }

    /// <summary>
    /// Availability is read once, so the sound matches the branch taken even if the claim changes
    /// state afterwards.
    /// </summary>
    public void OnButtonClick()
    {
        bool available = SpecialOffersManager.Instance.EventRewardManager.IsRewardAvailableForClaim(type);
        if (available) {
            if(onClaimFx != null) {
                onClaimFx.SetActive(true);
            }
            OnClaimReward();
        }
        else {
            OnClose();
        }

        GameObject audio = available ? claimBtnAudio : okBtnAudio;
        if(audio != null && AudioManager.Exists) {
            AudioManager.Instance.PlaySound(audio, this.transform);
        }
    }

    private void OnClaimReward()
    {
        // Checked again because this method is also the retry action of the failure popup.
        if (SpecialOffersManager.Instance.EventRewardManager.IsRewardAvailableForClaim(type)) {
            
            serverLoopFxClone.SetActive(true);

            SpecialOffersManager.Instance.EventRewardManager.ClaimReward(type, OnClaimSuccess, OnClaimFailure);
        }
    }

    private void OnClaimSuccess(int newSequence, ItemTxResponse.TxOutputDTO rewards)
    {
        serverLoopFxClone.SetActive(false);
        StartCoroutine(ShowClaimSucess(newSequence, rewards));
    }

    IEnumerator ShowClaimSucess(int newSequence, ItemTxResponse.TxOutputDTO rewards)
    {
        // Input stays off through both delays, so nothing else can be pressed during the collect
        // sequence.
        ScreenManager.Instance.DisableInput();

        yield return new WaitForSeconds(markCollectedDelay);

        // The sequence returned by the server picks the item to mark, e.g. sequence 4 marks
        // calendarItems[3].
        int index = GetCalendarItemIndexFromSequence(newSequence);
        calendarItems[index].MarkCollected();

        yield return new WaitForSeconds(lootPopupDelay);

        if(!ScreenManager.Instance.InputEnabled) {
            ScreenManager.Instance.EnableInput();
        }
        // OnClose is passed as the popup's callback, so dismissing the loot result also closes the
        // calendar.
        ScreenManager.Instance.PushScreen<LootResultScreenPopup>().InitializeScreen(rewards, OnClose, AuthenticatePhotonClientResponse.StopAllConnections("ᲟᲤᲸᲵᲢᳰᲃᲳᲢᲵᲵᲾ", 7376));
    }

    private void OnClaimFailure(string errorCode, string desc, bool retry)
    {
        serverLoopFxClone.SetActive(false);
        
        // A retryable error re-runs the claim from the popup; any other error closes the calendar.
        System.Action action = OnClose;
        if(retry) {
            action = OnClaimReward;
        }

        ScreenManager.Instance.PushScreen<GenericPopupThree>().FillWithErrorCode(errorCode, AuthenticatePhotonClientResponse.StopAllConnections("⍨⍿⍲⍫⍬⍤⍡⍸⍿⍨⍲⍮⍢⍡⍡⍨⍮⍹⍨⍩⍲⍹⍤⍹⍡⍨", 9005), 
            desc, true, AuthenticatePhotonClientResponse.StopAllConnections("◧◶◺◪◎", 9637), action, false);
    }

    private void OnClose()
    {
        serverLoopFxClone = null;
        // Clears the button handlers and generated items so a later Configure starts from an empty
        // calendar.
        claimBtn.onClick.Clear();
        rewardItemGenerator.ClearGeneration();
        ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();

        ScreenManager.Instance.PopScreen<EventRewardCalendarScreen>();
        // The close action is cleared after it runs, so it fires at most once per SetCloseAction.
        if (onClose != null) {
            onClose();
            onClose = null;
        }
    }

    public void SetCloseAction(Action action)
    {
        onClose = action;
    }

    /// <summary>
    /// The key is ignored; the returned action pushes the screen and configures it with the type
    /// stored on this instance, so SetEventRewardType must run before the action is invoked.
    /// </summary>
    public Action GetOpenAction(string key)
    {
        return () => ScreenManager.Instance.PushScreen<EventRewardCalendarScreen>().Configure(type);
    }

    public void SetEventRewardType(EventRewardType type)
    {
        this.type = type;
    }
}
