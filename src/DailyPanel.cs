/*
 * Shows the daily challenges. The first Setup starts a countdown to the next UTC midnight, fills
 * the grid with completed and open challenges minus one excluded type, and configures a separate
 * summary element. That summary element takes the first challenge of a given type from all
 * challenges, rewarded ones included. When the countdown expires, the client's challenges are
 * reset and Setup runs the full path again. Later Setup calls only reposition the grid. Grid order
 * comes from a two-step comparer chain rebuilt on every sort.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using blackcomb.client;
using blackcomb.common.services.dailyChallenges;
using UnityEngine;
using DG.Tweening;
using online.common.services.photon;
using PathologicalGames;
using TalviNia.Analytics;
using TalviNia.Store;
using TalviNia.Tags;

public class DailyPanel : MonoBehaviour
{
    [RagTag("Grid")] private UIGrid grid;
    /// <summary>
    /// Lives outside the grid and is configured from a single challenge by UpdateAllChallengesItem.
    /// </summary>
    [RagTag("AllDailyChallangesLIstElement")] private ChallengeListElement allDailychallangeListElement;

    [SerializeField] private BlackcombTimedDecorator timedDecorator;
    
    /// <summary>
    /// Cleared and refilled on each SortChallenges call, so entries set from outside are replaced
    /// before any sort.
    /// </summary>
    public List<Func<DailyChallengeViewModel, DailyChallengeViewModel, int>> challengeSortFuncs = new List<Func<DailyChallengeViewModel, DailyChallengeViewModel, int>>();

    private bool isSetup = false;

    public void Reset()
    {
        isSetup = false;
    }

    public void Setup(System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
    {
        if (!isSetup)
        {
            // Starts the countdown from the current server-projected time, with the minutes left
            // until the next UTC midnight.
            timedDecorator.Decorate(null, DailyChallengesTimer.LocalUtcNow(), DailyChallengesTimer.TimeRemainingMin);
            // Assigned rather than added, so each rebuild replaces the handler. Reset clears the
            // flag so the nested Setup takes the full path and starts a fresh countdown.
            timedDecorator.onTimerExpired = () =>
            {
                BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient.ResetAllChallenges();
                Reset();
                Setup(onPressHandler, onDragHandler);
            };
            
            // Only completed and open challenges go into the grid; rewarded ones are considered
            // only for the summary element.
            UpdateGrid(GetNotRewardedChallenges(), onPressHandler, onDragHandler);

            UpdateAllChallengesItem(GetAllChallenges(), onPressHandler, onDragHandler);

            isSetup = true;
        }
        else
        {
            RepositionGrid();
        }
    }

    /// <summary>
    /// Returns a new list on each call, with completed challenges first and then open ones.
    /// </summary>
    private List<DailyChallengeDto> GetNotRewardedChallenges()
    {
        var dailyClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient;

        var challenges = new List<DailyChallengeDto>();
        challenges.AddRange(dailyClient.CompletedChallenges.Values);
        challenges.AddRange(dailyClient.OpenChallenges.Values);
        return challenges;
    }

    private List<DailyChallengeDto> GetAllChallenges()
    {
        var challenges = GetNotRewardedChallenges();


        var dailyClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient;
        // Rewarded challenges come last, so they are chosen for the summary element only when no
        // completed or open challenge matches.
        challenges.AddRange(dailyClient.RewardedChallenges.Values);
        return challenges;
    }

    /// <summary>
    /// Configures the summary element from the first challenge whose type matches, then stops. If
    /// nothing matches, the element keeps its previous configuration.
    /// </summary>
    void UpdateAllChallengesItem(List<DailyChallengeDto> challenges, System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
    {
        foreach(DailyChallengeDto dto in challenges)
        {
            DailyChallengeViewModel viewModel = new DailyChallengeViewModel(dto);

            string challengeType;
            if (viewModel.ChallengeType.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 8489), out challengeType))
            {
                if (challengeType == AuthenticatePhotonClientResponse.StopAllConnections("", 6315))
                {
                    allDailychallangeListElement.Configure(viewModel, AuthenticatePhotonClientResponse.StopAllConnections("", 9258), onPressHandler, onDragHandler);

                    break;
                }
            }
        }

    }

    /// <summary>
    /// Skips challenges of the excluded type, sorts the rest and spawns one pooled element per
    /// challenge under the grid.
    /// </summary>
    void UpdateGrid(List<DailyChallengeDto> challenges, System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
    {
        ClearGrid();
        var viewModels = new List<DailyChallengeViewModel>();

        foreach (DailyChallengeDto dto in challenges)
        {
            DailyChallengeViewModel viewModel = new DailyChallengeViewModel(dto);

            string challengeType;
            // Challenges without the type key are kept.
            if (viewModel.ChallengeType.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 6022), out challengeType))
            {
                if (challengeType == AuthenticatePhotonClientResponse.StopAllConnections("", 5794))
                {
                    continue;
                }
            }

            viewModels.Add(viewModel);
        }
        SortChallenges(viewModels);

        foreach (DailyChallengeViewModel viewModel in viewModels)
        {
            Transform spawnGo = PoolManager.Pools[DailyChallengesScreen.POOL].Spawn(DailyChallengesScreen.LIST_ELEMENT, grid.transform.position, Quaternion.identity, grid.transform);
            spawnGo.localScale = Vector3.one;
            var challengeListElement = spawnGo.GetComponent<ChallengeListElement>();
            // Removing before adding leaves one subscription on a reused pooled element.
            challengeListElement.onClaim -= this.RepositionGrid;
            challengeListElement.onClaim += this.RepositionGrid;
            challengeListElement.Configure(viewModel, AuthenticatePhotonClientResponse.StopAllConnections("", 5044), onPressHandler, onDragHandler);
        }
        RepositionGrid();
    }

    /// <summary>
    /// Re-lays out the grid without re-sorting, so elements keep the order in which they were
    /// spawned.
    /// </summary>
    void RepositionGrid()
    {        
        grid.repositionNow = true;
        grid.GetComponent<UIScrollView>().ResetPosition();
    }

    public void ClearGrid()
    {
        // Unlike the achievement panel, this requires grid to be non-null.
        if (grid.transform.childCount > 0)
        {
            foreach (Transform child in grid.GetChildList())
            {
                PoolManager.Pools[DailyChallengesScreen.POOL].Despawn(child);
            }
        }
    }

    /// <summary>
    /// The chain is rebuilt on every call: progress first, then the definition comparer.
    /// </summary>
    void SortChallenges(List<DailyChallengeViewModel> challenges)
    {
        challengeSortFuncs.Clear();
        challengeSortFuncs.Add(DailyChallengeViewModel.SimProgressSorter);
        challengeSortFuncs.Add(DailyChallengeViewModel.SimDefSorter);

        challenges.Sort(ChallengeSortFunc);
    }

    /// <summary>
    /// Returns the first non-zero comparer result, or 0 when all agree. List.Sort is not stable, so
    /// challenges that compare equal may come out in either order. It throws on a null argument or
    /// a null entry in the chain.
    /// </summary>
    public int ChallengeSortFunc(DailyChallengeViewModel x, DailyChallengeViewModel y)
    {
        if (challengeSortFuncs == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 9750));
        if (x == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 5466));
        if (y == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 9647));

        for (int i = 0; i < challengeSortFuncs.Count; i++)
        {
            if (challengeSortFuncs[i] == null)
                throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 6154) + i + AuthenticatePhotonClientResponse.StopAllConnections("", 7327) + challengeSortFuncs.Count);

            var res = challengeSortFuncs[i](x, y);
            if (res != 0)
            {
                return res;
            }
        }
        return 0;
    }
}
