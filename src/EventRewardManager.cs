/*
 * Tracks a player's daily reward calendar for new players: it fetches the calendar data, answers
 * what is current, collected or claimable, and sends claim requests. Both server calls share one
 * busy flag, so a fetch or claim started while the other is pending returns at once without
 * calling any callback. Claim and availability checks read the player record cached by the player
 * client, while reward lists come from the event rewards client for the data version that the
 * version provider reports. A successful claim posts an analytics event, pushes item deltas to
 * notifications and may raise onEventEnd.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using online.common.services.itemtx;
using blackcomb.client;
using blackcomb.common.services.eventRewards;
using blackcomb.client.services.eventRewards;
using Lornetro;
using Lornetro.Events;
using TalviNia.Analytics;

public class EventRewardManager {
    /// <summary>
    /// Both clients are read from the online manager singleton here, so its client must exist
    /// before this object is built; later calls use these cached references.
    /// </summary>
    public EventRewardManager() {
        _eventRewardsClient = BlackcombOnlineManager.Instance.Client.EventRewardsClient;
        _playerClient = BlackcombOnlineManager.Instance.Client.PlayerClient;

        IsWaitingForServerResponse = false;
    }

    /// <summary>
    /// Raised only from ClaimReward, after onSuccess, when the sequence just claimed is the last
    /// one for its event.
    /// </summary>
    public event Action<EventRewardType> onEventEnd;

    public BlackcombPlayerClient _playerClient { get; private set; }
    BlackcombEventRewardsClient _eventRewardsClient { get; set; }
    /// <summary>
    /// Set before a request starts and cleared in both its success and failure handlers; it is
    /// shared by RequestEventRewardData and ClaimReward.
    /// </summary>
    public bool IsWaitingForServerResponse { get; private set; }
    /// <summary>
    /// Stays 0 until a RequestEventRewardData call gets an "ok" result, which recomputes it.
    /// </summary>
    public int NewPlayerCalendarLength { get; private set; }
    /// <summary>
    /// True only when the Leanplum singleton exists and is initialized and the "share_enabled"
    /// variable parses as true; a value that fails to parse counts as false.
    /// </summary>
    public bool IsNewPlayerCalendarActivated {
        get {
            bool isActivated = false;
            bool.TryParse (LeanplumManager.variables["share_enabled"].valueString, out isActivated);
            return Singleton<LeanplumManager>.Exists 
                && Singleton<LeanplumManager>.Instance.initialized 
                && isActivated;
        }
    }

    /// <summary>
    /// One static instance, built with the string "ERDR", supplies the displayed error strings for
    /// both request paths.
    /// </summary>
    static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors("ERDR");

    public void RequestEventRewardData (Action<string> onFailure = null) {
        if(IsWaitingForServerResponse) {
            return;
        }
        IsWaitingForServerResponse = true;

        _eventRewardsClient.GetRewardsData ()
            .WithSuccessHandler((resp) => {
                IsWaitingForServerResponse = false;
                if(resp.result == "ok") {
                    NewPlayerCalendarLength = GetNewPlayerCalendarLength();
                } else {
                    string errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERDR00);
                    // Every listed result, and any unlisted one, leaves errorCode at the ERDR00
                    // string set just above.
                    switch (resp.result) {
                        case "clientNotImplemented" :
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERDR00);
                            break;
                        case "error":
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERDR00);
                            break;
                        case "banned":
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERDR00);
                            break;
                        default:
                            break;
                    }

                    if(onFailure != null) {
                        onFailure(errorCode);
                    }
                }
            })
            .WithFailureHandler((reqInfo, reason, desc) => {
                IsWaitingForServerResponse = false;
                if(onFailure != null) {
                    onFailure(_dErr.GetString(DisplayedErrorCodes.DEC.ERDR00));
                }
                return true;
            })
            .Execute(120f);
    }

    public SelectedReward GetEventFinalSelectedReward(EventRewardType type) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                return _eventRewardsClient.SelectedNewPlayerEndReward;
            default :
                break;
        }

        return null;
    }
    public BlackcombEventRewardDto GetEventFinalSelectedRewardDto (EventRewardType type) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                return GetNewPlayerEventFinalReward();
            default :
                break;
        }

        return null;
    }
    /// <summary>
    /// A sequence is current when it is the one right after the last collected: with 3 collected,
    /// only sequence 4 returns true.
    /// </summary>
    public bool IsCurrentReward(int sequence) {
        int currentCollected = _playerClient.Player.newPlayerRewardCollectionSeq;
        return sequence == currentCollected + 1;
    }
    /// <summary>
    /// When a claim is open, the client's current reward is returned; otherwise the entry matching
    /// the last collected sequence is looked up, and List.Find gives null when none matches. Types
    /// other than NEW_PLAYER give null.
    /// </summary>
    public BlackcombEventRewardDto GetCurrentReward(EventRewardType type) {
        int eventVersion = GetRewardVersionForType(type);
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                if(IsRewardAvailableForClaim(type)) {
                    return _eventRewardsClient.GetCurrentNewPlayerReward();
                } else {
                    return _eventRewardsClient.GetNewPlayerRewards(eventVersion).Find(x => x.sequence == _playerClient.Player.newPlayerRewardCollectionSeq);    
                }
            default :
                break;
        }

        return null;
    }
    /// <summary>
    /// NEW_PLAYER asks the data version provider for the "NEW_PLAYER_EVENT" version; any other type
    /// falls back to version 1.
    /// </summary>
    int GetRewardVersionForType(EventRewardType type) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                return BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData("NEW_PLAYER_EVENT");
            default :
                break;
        }

        return 1;
    }
    /// <summary>
    /// Counts runs of equal consecutive sequence values, so several entries sharing a day count
    /// once: sequences 1,1,2,3,3 give 3. Because lastSeen starts at 0, leading entries with
    /// sequence 0 are not counted, and an empty list gives 0.
    /// </summary>
    public int GetNewPlayerCalendarLength() {
        int currentEventVersion = GetRewardVersionForType(EventRewardType.NEW_PLAYER);

        List<BlackcombEventRewardDto> newPlayerRewards = _eventRewardsClient.GetNewPlayerRewards(currentEventVersion);
        int calendarLength = 0;
        int lastSeen = 0;

        for(int i = 0; i < newPlayerRewards.Count; i++) {
            BlackcombEventRewardDto reward = newPlayerRewards[i];
            if(reward.sequence != lastSeen){
                lastSeen = reward.sequence;
                calendarLength++;
            }
        }

        return calendarLength;
    }
    BlackcombEventRewardDto GetNewPlayerEventFinalReward() {
        int eventVersion = GetRewardVersionForType(EventRewardType.NEW_PLAYER);
        List<BlackcombEventRewardDto> newPlayerRewards = _eventRewardsClient.GetNewPlayerRewards(eventVersion);
        int minRewardIndex = 0;

        // After this loop minRewardIndex holds the sequence of the list's last entry, or 0 for an
        // empty list, since it is overwritten whenever an entry differs from it.
        for(int i = 0; i < newPlayerRewards.Count; i++) {
            BlackcombEventRewardDto reward = newPlayerRewards[i];
            if(reward.sequence != minRewardIndex){
                minRewardIndex = reward.sequence;
            }
        }

        List<BlackcombEventRewardDto> possibleRewards = _eventRewardsClient.GetPossibleNewPlayerRewardSelections(minRewardIndex, eventVersion);
        // A stored selection of 0 or less picks the first offered choice; otherwise First returns
        // the choice with that selection number and throws InvalidOperationException if none has
        // it.
        return _playerClient.Player.newPlayerSelectedReward <= 0 ? possibleRewards[0] 
            : possibleRewards.First<BlackcombEventRewardDto>((x) => x.selection == _playerClient.Player.newPlayerSelectedReward);
    }
    /// <summary>
    /// Returns the full reward list for the current version only while the player has not completed
    /// the new player rewards; otherwise, and for any other type, null.
    /// </summary>
    public List<BlackcombEventRewardDto> GetEventRewardData(EventRewardType type) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                if(_playerClient.Player.newPlayerRewardsCompleted == false) {
                    int eventVersion = GetRewardVersionForType(EventRewardType.NEW_PLAYER);
                    return _eventRewardsClient.GetNewPlayerRewards(eventVersion);
                }
                break;
            default :
                break;
        }
        return null;
    }
    public string GetEventTitleLocKey(EventRewardType type) {
        // For NEW_PLAYER this builds "EventTitle.NEW_PLAYER.Title"; the two methods below follow
        // the same pattern with other suffixes.
        return "EventTitle." + type.ToString() + ".Title";
    }
    public string GetEventDescriptionTitle(EventRewardType type) {
        return "EventTitle." + type.ToString() + ".Description";
    }
	public string GetEventButtonLabelLocKey (EventRewardType type) {
		return "EventTitle." + type.ToString() + ".ButtonLabel";
	}
    public void ClaimReward (EventRewardType type, Action<int, ItemTxResponse.TxOutputDTO> onSuccess, Action<string, string, bool> onFailure) {
        if(IsWaitingForServerResponse) {
            return;
        }
        IsWaitingForServerResponse = true;

        // Both branches fall through, so the request below is always the new player collection
        // whatever type is passed.
        switch(type) {
            case EventRewardType.NEW_PLAYER :
                break;
            default :
                break;
        }

        // The claimed sequence is the one after the player's last collected: with 2 collected,
        // sequence 3 is requested; prevSeq, not newSeq, goes into the analytics event.
        int prevSeq = _playerClient.Player.newPlayerRewardCollectionSeq;
        int newSeq = prevSeq + 1;

        BlackcombOnlineManager.Instance.Client.EventRewardsClient.CollectNewPlayerReward (newSeq)
         .WithSuccessHandler((resp) => {
            IsWaitingForServerResponse = false;
            if(resp.result == "ok") {
                int daysDiff = _eventRewardsClient.GetDaysSinceFirstNewPlayerRewardCollected();
                Singleton<EventBus>.Instance.Send(new EventRewardClaimEvent(type, prevSeq, daysDiff));

                // Each transaction output's item deltas are handed to the notifications client
                // before onSuccess runs, so the caller's handler sees them already reported.
                for(int i = 0; i < resp.reward.txInstanceOutputs.Length; i++) {
                    BlackcombOnlineManager.Instance.Client.InGameNotificationsClient.UpdateItemDeltas(resp.reward.txInstanceOutputs[i].itemDeltas);
                }

                if(onSuccess != null) {
                    // The sequence passed on comes from the server's player record in the
                    // response, not from the locally computed newSeq.
                    onSuccess(resp.player.newPlayerRewardCollectionSeq, resp.reward);
                }

                if(IsLastRewardInSequence(type, newSeq)) {
                    if(onEventEnd != null) {
                        onEventEnd(type);
                    }
                }
                
            } else {
                // Error strings are only worked out when a failure callback was given; an
                // unrecognised result passes two empty strings.
                if(onFailure != null) {
                    string errorCode = string.Empty;
                    string debugCode = string.Empty;
                    switch (resp.result) {
                        case "ineligableToCollect" :
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERNP02);
                            debugCode = "ERNP02";
                            break;
                        case "outOfSync" :
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERNP03);
                            debugCode = "ERNP03";
                            break;
                        case "error":
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERNP01);
                            debugCode = "ERNP01";
                            // When there's a failure with the inventory, sent the text for when they have an inventory full
                            for(int i = 0; i < resp.reward.txInstanceOutputs.Length; i++) {
                                if(resp.reward.txInstanceOutputs[i].result == online.common.services.itemtx.ItemTxResponse.Result.Failure_NoRoomInSlot) {
                                    errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERNP04);
                                    debugCode = "ERNP04";
                                    break;
                                }
                            }
                            break;
                        case "banned":
                            errorCode = _dErr.GetString(DisplayedErrorCodes.DEC.ERNP05);
                            debugCode = "ERNP05";
                            break;
                        default:
                            break;
                    }

                    // The false flag marks that the server answered with a result; the transport
                    // failure path below passes true with the debug code "BRE".
                    onFailure(errorCode, debugCode, false);
                }
            }
         })
         .WithFailureHandler((reqInfo, reason, desc) => {
            IsWaitingForServerResponse = false;
            if(onFailure != null) {
                onFailure(_dErr.GetString(DisplayedErrorCodes.DEC.ERNP00), "BRE", true);
            }
            return true;
         })
         .Execute(120f);
    }

    /// <summary>
    /// Only NEW_PLAYER is checked, against the current data version; any other type is never
    /// treated as last.
    /// </summary>
    public bool IsLastRewardInSequence(EventRewardType type, int rewardSeq) {
        switch(type) {
            case EventRewardType.NEW_PLAYER :
                int eventVersion = GetRewardVersionForType(EventRewardType.NEW_PLAYER);
                return _eventRewardsClient.IsLastNewPlayerReward(eventVersion, rewardSeq);
            default :
                break;
        }

        return false;
    }

    /// <summary>
    /// Data must be fetched when the client holds no cached response yet and the new player
    /// calendar is both switched on and not completed.
    /// </summary>
    public bool IsEventRewardDataRequired() {
        return _eventRewardsClient._cachedResponse == null && IsNewPlayerRewardActive();
    }
    public bool IsEventRewardActive(EventRewardType type) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                return IsNewPlayerRewardActive();
            default :
                break;
        }

        return false;
    }
    /// <summary>
    /// Active means the remote flag is on and the player's record does not mark the rewards as
    /// completed.
    /// </summary>
    bool IsNewPlayerRewardActive() {
        return IsNewPlayerCalendarActivated && _playerClient.Player.newPlayerRewardsCompleted == false;
    }
    public bool IsRewardAvailableForClaim(EventRewardType type) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                return IsNewPlayerRewardAvailableForClaim();
            default :
                break;
        }

        return false;
    }
    bool IsNewPlayerRewardAvailableForClaim() {
        if(!IsNewPlayerRewardActive()) {
            return false;
        }

        // With the game account manager present and a date provider set, only calendar dates are
        // compared against the provider's UTC clock: collected at 23:00 one day, claimable from
        // 00:00 the next. Otherwise the full collection timestamp is compared with today's UTC
        // midnight.
        if(GameAccountManager.Exists && BlackcombOnlineManager.Instance.Client.DateTimeProvider != null) {
            return _playerClient.Player.newPlayerRewardCollectionTime.Date < BlackcombOnlineManager.Instance.Client.DateTimeProvider.UtcNow.Date;
        } else {
            return _playerClient.Player.newPlayerRewardCollectionTime < DateTime.UtcNow.Date;
        }
    }
    public bool HasRewardBeenCollected (EventRewardType type, int sequence) {
        switch(type) 
        {
            case EventRewardType.NEW_PLAYER :
                return HasNewPlayerRewardBeenCollected(sequence);
            default :
                break;
        }

        return false;
    }
    /// <summary>
    /// Every sequence up to the last collected counts as collected: with 3 collected, sequences 1
    /// to 3 return true and 4 returns false.
    /// </summary>
    bool HasNewPlayerRewardBeenCollected(int sequence) {
        return _playerClient.Player.newPlayerRewardCollectionSeq >= sequence;
    }
    public DateTime GetNextAvailableClaimTime(EventRewardType type) {
        switch(type) {
            case EventRewardType.NEW_PLAYER :
                return GetNextAvailableNewPlayerClaimTime();
            default :
                break;
        }

        // Types other than NEW_PLAYER report the current UTC time.
        return DateTime.UtcNow;
    }

    /// <summary>
    /// The next claim opens at midnight after the collection date: a reward collected at 15:30
    /// opens the next at 00:00 the following day.
    /// </summary>
    DateTime GetNextAvailableNewPlayerClaimTime() {
        return _playerClient.Player.newPlayerRewardCollectionTime.Date.AddDays(1);
    }
}
