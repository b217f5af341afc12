/*
 * Tracks interval rewards for a player: it works out how many rewards have built up, when the next
 * claim opens, and which tutorial goes with a reward type. Claim and first-interaction requests go
 * through the inventory client. Each response updates the shared properties, raises events and
 * refreshes the currency overlay. ClaimRewards queues an inventory update on onRewardsShown, and
 * that update runs only when OnRewardsShown is called later. RewardsAccrued is set by
 * CalculateRewardsAccrued, lowered by a successful claim and raised by UpdateRewardAccrualCount,
 * and CalculateTargetTimeForCountdown reads it.
 */
using System;
using System.Collections.Generic;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using Lornetro;
using Lornetro.Events;
using common.x.systemex;
using online.common.services.photon;
using online.client.bootstrap;
using TalviNia.Analytics;
using UnityEngine;

/// <summary>
/// Handles fetching and displaying S15 info
/// </summary>
public class IntervalRewardsManager
{
    /// <summary>
    /// Source of the player-facing reason strings passed to OnFailure in ClaimRewards, looked up by
    /// DisplayedErrorCodes.DEC value.
    /// </summary>
    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors(AuthenticatePhotonClientResponse.StopAllConnections("", 9650));
    #region MustReads
    /// <summary>
    /// Retries left for MarkFirstInteraction; HandleFirstInteractionServerFailure counts it down
    /// and sets it back to 3 once it reaches zero.
    /// </summary>
    private int ServerRetryCount = 3;
    #endregion

    #region Properties
    /// <summary>
    /// True from the moment a claim or first-interaction request is sent until either its success
    /// or failure handler runs.
    /// </summary>
    public bool IsWaitingForServerResponse { get; private set; }
    /// <summary>
    /// Set only by CalculateTargetTimeForCountdown, so it holds the last value that method
    /// computed.
    /// </summary>
    public DateTime NextClaimTime { get; private set; }
    /// <summary>
    /// Count of rewards ready to claim, kept locally between server calls rather than read back
    /// from the server on each change.
    /// </summary>
    public int RewardsAccrued { get; private set; }
    #region Satellite
    /// <summary>
    /// True only when the LeanplumManager singleton exists, has initialized, and the variable's
    /// string parses as true; a value that fails to parse leaves isS15Enabled false.
    /// </summary>
    public bool IsSatellite15Enabled
    {
        get
        {
            bool isS15Enabled;

            bool.TryParse(LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", 7475)].valueString, out isS15Enabled);

            return Singleton<LeanplumManager>.Exists && Singleton<LeanplumManager>.Instance.initialized && isS15Enabled;
        }
    }
    #endregion
    #endregion

    #region Methods
    /// <summary>
    /// Collects one inventory update handler per ClaimRewards call; OnRewardsShown invokes them all
    /// and then clears the list.
    /// </summary>
    public event Action onRewardsShown;

    public IntervalRewardsManager()
    {
        IsWaitingForServerResponse = false;
    }

    /// <summary>
    /// Get the Tutorial ID for S15, using the Interval Reward ID as a way to determine
    /// which tutorial to point to.
    /// </summary>
    public int GetIntervalRewardTutorialId(IntervalRewardType rewardType)
    {
        // Looks up the reward definition for this type at the current data version, then reads the
        // tutorial id from its metadata.
        SimIntervalRewardDefinition intervalRewardDefinition = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager, BlackcombOnlineManager.Instance.DataVersionProvider, (int)rewardType);
        Dictionary<string, string> metaData = IntervalRewardHelper.GetMetaData(intervalRewardDefinition);
        string tutorialIdText = string.Empty;
        int tutorialId = -1;
        // The && short-circuits, so a missing key keeps tutorialId at -1, but a key whose value is
        // not an integer makes int.TryParse set it to 0, so 0 is returned in that case.
        bool tutorialKeyExists = metaData.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 9599), out tutorialIdText) && int.TryParse(tutorialIdText, out tutorialId);

        if (!tutorialKeyExists)
        {
            // The data version is read only for the error log, so the log shows which data set
            // lacks the entry.
            int dataVersion = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(AuthenticatePhotonClientResponse.StopAllConnections("", 6425));

            GARLETORDebug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 8058),
                                                        intervalRewardDefinition.id,
                                                        dataVersion));
        }

        return tutorialId;
    }

    /// <summary>
    /// Returns the single remotely configured tutorial id for every rewardType.
    /// </summary>
    public int GetIntervalRewardRequiredTutorialId(IntervalRewardType rewardType)
    {
        return GetS15RequiredTutorialId();
    }
    private int GetS15RequiredTutorialId()
    {
        int tutorialId = 0;
        // If the configured value does not parse as an integer, TryParse leaves 0, so 0 is
        // returned.
        int.TryParse(LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", 5837)].valueString, out tutorialId);
        return tutorialId;
    }

    public bool IsS15RequiredTutorialComplete()
    {
        // Without a registered tutorial manager the requirement counts as not met.
        if (!BlackcombServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            return false;
        }

        BlackcombTutorialManager blackcombTutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        int tutorialId = GetS15RequiredTutorialId();

        // Both the mandatory tutorials and the configured required tutorial must be complete.
        return blackcombTutorialManager.AreMandatoryTutorialsCompleted() &&
               blackcombTutorialManager.IsTutorialCompleted(tutorialId);
    }

    public void MarkTutorialComplete(IntervalRewardType rewardType)
    {
        // Each early return leaves tutorial state untouched: no tutorial manager, a tutorial still
        // in progress, or the target tutorial already done.
        if (!BlackcombServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            return;
        }

        BlackcombTutorialManager blackcombTutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        if (blackcombTutorialManager.IsTutorialActive)
        {
            return;
        }
        // The tutorial id is looked up through the IntervalRewardsManager held by
        // SpecialOffersManager, not through this instance.
        int tutorialId = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.GetIntervalRewardTutorialId(rewardType);

        if (blackcombTutorialManager.IsTutorialCompleted(tutorialId))
        {
            return;
        }

        blackcombTutorialManager.MarkTutorialComplete(tutorialId);
    }

    public void CalculateRewardsAccrued(IntervalRewardType rewardType)
    {
        if (!IsSatellite15Enabled)
        {
            // When the feature is off the count is forced to zero, so the countdown and claim
            // state show nothing pending.
            RewardsAccrued = 0;
            return;
        }

        long lastClaimedTime = GetLastClaimedTime(rewardType);

        // Uses the projected server time so accrual matches the server's clock, and falls back to
        // local UTC when no projection is available.
        DateTime utcNow = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime ?? DateTime.UtcNow;
        RewardsAccrued = IntervalRewardHelper.CalculateRewardsEarned(GameLoader.DataManager,
                                                                     lastClaimedTime,
                                                                     (int)rewardType,
                                                                     utcNow,
                                                                     BlackcombOnlineManager.Instance.DataVersionProvider);
    }

    private string GetPlayerMetaKeyByRewardType(IntervalRewardType rewardType)
    {
        return AuthenticatePhotonClientResponse.StopAllConnections("", 8856);
    }

    public long GetLastClaimedTime(IntervalRewardType rewardType)
    {
        string metaKey = GetPlayerMetaKeyByRewardType(rewardType);

        // Each reward type is mapped to a player meta key, which is then looked up in the player's
        // meta data.
        return GetLastClaimedTime(metaKey);
    }

    public long GetLastClaimedTime(string metaKey)
    {
        Dictionary<string, string> metaDictionary = MetaHelper.GetMetaMap(BlackcombOnlineManager.Instance.Client.PlayerClient.Player.meta);

        string lastClaimedTimeString = string.Empty;
        // The value is stored as a string in player meta. An integer string is returned as it
        // stands, a decimal string such as "12.7" is cut to 12, and a missing, empty or
        // non-numeric value gives 0.
        long lastClaimedTime = -1;

        if (!metaDictionary.TryGetValue(metaKey, out lastClaimedTimeString) || string.IsNullOrEmpty(lastClaimedTimeString) || !long.TryParse(lastClaimedTimeString, out lastClaimedTime))
        {
            double result = -1;

            // When the key is missing, lastClaimedTimeString is null, so double.TryParse fails and
            // the method returns 0.
            if (double.TryParse(lastClaimedTimeString, out result))
            {
                return (long)result;
            }

            return 0;
        }

        return lastClaimedTime;
    }

    public void MarkFirstInteraction(IntervalRewardType rewardType, Action onSuccess)
    {
        // The flag is set before the request so callers can block repeat taps while the server
        // call is in flight.
        IsWaitingForServerResponse = true;

        BlackcombOnlineManager.Instance.Client.InventoryClient
                                  .MarkFirstIntervalRewardInteraction((int)rewardType)
                                  .WithSuccessHandler(resp =>
                                  {
                                      IsWaitingForServerResponse = false;

                                      // A reply that arrives but does not carry the expected
                                      // result code is treated the same as a transport failure and
                                      // retried.
                                      if (resp.result != AuthenticatePhotonClientResponse.StopAllConnections("", 7487))
                                      {
                                          HandleFirstInteractionServerFailure(rewardType, onSuccess);
                                      }
                                      else
                                      {
                                          onSuccess();
                                      }
                                  })
                                  .WithFailureHandler((reqInfo, reason, desc) =>
                                  {
                                      IsWaitingForServerResponse = false;
                                      HandleFirstInteractionServerFailure(rewardType, onSuccess);
                                      return true;
                                  })
                                  .Execute(120f);
    }

    /// <summary>
    /// Reissues the request until three retries have been used, so there are four attempts in all.
    /// After the last failure the counter goes back to 3 and onSuccess is never called.
    /// </summary>
    private void HandleFirstInteractionServerFailure(IntervalRewardType rewardType, Action onSuccess)
    {
        if (ServerRetryCount > 0)
        {
            ServerRetryCount--;
            MarkFirstInteraction(rewardType, onSuccess);
        }
        else
        {
            ServerRetryCount = 3;
        }
    }

    public void ClaimRewards(IntervalRewardType rewardType, Action<LootTableEvaluatorOutput> OnSuccess, Action<string, string> OnFailure)
    {
        // When the feature is off, the method returns without calling OnSuccess or OnFailure and
        // without touching the waiting flag.
        if (!IsSatellite15Enabled)
        {
            return;
        }

        IsWaitingForServerResponse = true;

        // The inventory update is added before the request is sent, so it stays queued whether the
        // claim succeeds or fails until OnRewardsShown runs.
        onRewardsShown += BlackcombOnlineManager.Instance.Client.InventoryClient.IntervalRewardUpdateInventory;

        BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        BlackcombOnlineManager.Instance.Client.InventoryClient
                                  .ClaimIntervalReward((int)rewardType, tutorialManager.GetUnsentCompletedTutorials(true))
                                  .WithSuccessHandler(resp =>
                                  {
                                      IsWaitingForServerResponse = false;

                                      if (resp.result != AuthenticatePhotonClientResponse.StopAllConnections("", 5561))
                                      {
                                          string reason = string.Empty;
                                          // desc starts with a general description; only the last
                                          // mapped result code replaces it. Result codes that
                                          // match none of the branches leave reason empty.
                                          string desc = AuthenticatePhotonClientResponse.StopAllConnections("", 6317);

                                          if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 7516))
                                          {
                                              reason = _dErr.GetString(DisplayedErrorCodes.DEC.INTR01);
                                          }
                                          else if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 9481))
                                          {
                                              reason = _dErr.GetString(DisplayedErrorCodes.DEC.INTR02);
                                          }
                                          else if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 7843))
                                          {
                                              reason = _dErr.GetString(DisplayedErrorCodes.DEC.INTR03);
                                          }
                                          else if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 7634))
                                          {
                                              reason = _dErr.GetString(DisplayedErrorCodes.DEC.INTR04);
                                              desc = AuthenticatePhotonClientResponse.StopAllConnections("", 8220);
                                          }

                                          // OnFailure takes the description first and the reason
                                          // second, the same order as the transport failure path.
                                          OnFailure(desc, reason);
                                          return;
                                      }

                                      // One claim uses one accrued reward;
                                      // UpdateRewardAccrualCount is the matching increment.
                                      --RewardsAccrued;

                                      SimIntervalRewardDefinition intervalRewardDefinition = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager, BlackcombOnlineManager.Instance.DataVersionProvider, (int)rewardType);

                                      double nextEligibleClaimDate = -1d;
                                      if (intervalRewardDefinition != null)
                                      {
                                          // The last claimed time is read from player meta after
                                          // the claim reply, and the definition's interval
                                          // duration is added to it. The event gets -1 when no
                                          // definition is found.
                                          nextEligibleClaimDate = GetLastClaimedTime(rewardType) + intervalRewardDefinition.intervalDuration;
                                      }

                                      Singleton<EventBus>.Instance.Send(new IntervalRewardClaimEvent(rewardType, resp.rewardsCollected, nextEligibleClaimDate));

                                      // Item deltas from every transaction output go to the
                                      // notifications client before the currency overlay is
                                      // refreshed.
                                      for (int i = 0; i < resp.rewards.txInstanceOutputs.Length; i++)
                                      {
                                          BlackcombOnlineManager.Instance.Client.InGameNotificationsClient.UpdateItemDeltas(resp.rewards.txInstanceOutputs[i].itemDeltas);
                                      }
                                      ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>().UpdateValues();

                                      ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 7952), string.Empty);

                                      // Tutorial bookkeeping runs before OnSuccess, so the caller
                                      // sees the updated tutorial state.
                                      MarkTutorialComplete(rewardType);
                                      OnSuccess(resp.loot);
                                  })
                                  .WithFailureHandler((reqInfo, reason, desc) =>
                                  {
                                      IsWaitingForServerResponse = false;

                                      OnFailure(AuthenticatePhotonClientResponse.StopAllConnections("", 8967), _dErr.GetString(DisplayedErrorCodes.DEC.INTR00));
                                      return true;
                                  })
                                  .Execute(120f);
    }

    public void OnRewardsShown()
    {
        // With no queued handlers it does nothing, including skipping the social display refresh.
        if (onRewardsShown != null)
        {
            onRewardsShown();
            // Clearing after the call means each queued inventory update runs only once.
            onRewardsShown = null;
            CurrencyOverlayScreen.UpdateSocialDisplay();
        }
    }

    public DateTime CalculateTargetTimeForCountdown(IntervalRewardType rewardType)
    {
        long timeToBaseCountDown = GetLastClaimedTime(rewardType);
        SimIntervalRewardDefinition intervalRewardDefinition = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager, BlackcombOnlineManager.Instance.DataVersionProvider, (int)rewardType);
        // The last claimed time is treated as seconds since the epoch. For example, a last claim
        // of 1000, 2 accrued rewards and an interval of 3600 give a target of epoch + 1000 + 7200.
        // The next claim then falls at epoch + 11800 seconds.
        DateTime lastClaimedTime = DateTimeEx.Epoch.AddSeconds(timeToBaseCountDown);

        DateTime targetTime = lastClaimedTime.AddSeconds(RewardsAccrued * intervalRewardDefinition.intervalDuration);

        // One more interval past the point covered by the rewards already accrued.
        DateTime nextClaimDate = targetTime.AddSeconds(intervalRewardDefinition.intervalDuration);

        NextClaimTime = nextClaimDate;

        return NextClaimTime;
    }

    public void UpdateRewardAccrualCount()
    {
        ++RewardsAccrued;
    }

    private static class MetaKey
    {
        public const string TUTORIAL_ID = "tutorialId";
    }
    #endregion
}
