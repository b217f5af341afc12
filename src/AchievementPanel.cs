/*
 * Builds the achievements list in a UI grid. The first Setup collects completed and open
 * achievements, keeps one definition per group (the one with the lowest order), spawns a pooled
 * list element for each and then sorts the grid. Later Setup calls, and every claim on a spawned
 * element, only re-read the grid's children and re-sort them without spawning again. Sorting runs
 * a chain of comparers over the view models. The grid then orders its children by each model's
 * index in that sorted list. Reset clears the setup flag so the next Setup rebuilds from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using blackcomb.client;
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.challenges;
using UnityEngine;
using DG.Tweening;
using online.common.services.photon;
using PathologicalGames;
using TalviNia.Tags;

public class AchievementPanel : MonoBehaviour
{
    [RagTag("Grid")] private UIGrid grid;

    /// <summary>
    /// False until Populate has run; Setup uses it to choose between a full rebuild and a re-sort
    /// of the existing elements.
    /// </summary>
    private bool isSetup = false;
    /// <summary>
    /// After UpdateGrid this holds the view models in display order, and OnGridCustomSort reads
    /// each element's position from it.
    /// </summary>
    private List<AchievementChallengeViewModel> viewModels = new List<AchievementChallengeViewModel>();
    /// <summary>
    /// Lets the grid's comparer, which only receives transforms, find the view model behind each
    /// grid child.
    /// </summary>
    private Dictionary<Transform, AchievementChallengeViewModel> transformViewModels = new Dictionary<Transform, AchievementChallengeViewModel>();
    /// <summary>
    /// Comparers tried in order, where the first non-zero result decides; if still null when
    /// sorting starts, ChallengeSortFunc fills it with a default chain.
    /// </summary>
    public List<Func<AchievementChallengeViewModel, AchievementChallengeViewModel, int>> challengeSortFuncs;

    /// <summary>
    /// Remembers, for one group, the lowest order seen so far and the definition that has it.
    /// </summary>
    class OrderAchievemnt
    {
        public int order;
        public SimAchievementChallengeDefinition achievement;
    }

    public void Reset()
    {
        isSetup = false;
    }

    public void Setup(System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
    {
        if (!isSetup)
        {
            Populate(onPressHandler, onDragHandler);
            // Refreshes the notification service's new-achievement count once, on the rebuild path
            // only.
            Singleton<NotificationService>.Instance.UpdateNewAchievementsNumber();
            isSetup = true;
        }
        else
        {
            // Already built: the existing elements are re-sorted in place rather than spawned
            // again.
            UpdateGrid();
        }
    }

    void Populate(System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
    {
        // Returns earlier elements to the pool first, so a second Populate does not leave
        // duplicates in the grid.
        ClearGrid();

        var achievementClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.AchievementsClient;

        // There may be multiple achievements complete of the same group but different orders.
        // We only want to display the achievement with the lowest order within the group.
        var orderAchievement = new Dictionary<string, OrderAchievemnt>();

        var allAchievements = new List<AchievementChallengeDto>();
        // Completed achievements are added before open ones, so when a completed and an open
        // achievement of one group share an order, the completed one is kept.
        allAchievements.AddRange(achievementClient.CompletedAchievements.Values);
        allAchievements.AddRange(achievementClient.OpenAchievements.Values);
        
        foreach (AchievementChallengeDto a in allAchievements)
        {
            var simAchievement = ChallengeHelpers.GetAchievementChallengeSimDef(a.Challenge);
        
            OrderAchievemnt lowestOrderAchievemnt;
            if (!orderAchievement.TryGetValue(simAchievement.group, out lowestOrderAchievemnt))
            {
                orderAchievement.Add(simAchievement.group, new OrderAchievemnt
                {
                    achievement = simAchievement,
                    order = simAchievement.order
                });
            }
            else
            {
                // Strictly lower only. For example, a group seen with order 2 and then order 1
                // ends up showing order 1, while a later tie keeps the earlier entry.
                if (simAchievement.order < lowestOrderAchievemnt.order)
                {
                    lowestOrderAchievemnt.order = simAchievement.order;
                    lowestOrderAchievemnt.achievement = simAchievement;
                }
            }
        }

        viewModels.Clear();

        foreach (OrderAchievemnt simAchievement in orderAchievement.Values)
        {
            viewModels.Add(new AchievementChallengeViewModel(simAchievement.achievement));
        }


        foreach (AchievementChallengeViewModel viewModel in viewModels)
        {
            Transform spawnGo = PoolManager.Pools[DailyChallengesScreen.POOL].Spawn(DailyChallengesScreen.LIST_ELEMENT, grid.transform.position, Quaternion.identity, grid.transform);
            spawnGo.localScale = Vector3.one;
            var challengeListElement = spawnGo.GetComponent<ChallengeListElement>();
            // Removing before adding keeps a single subscription on a reused pooled element, so
            // one claim triggers one UpdateGrid.
            challengeListElement.onClaim -= this.UpdateGrid;
            challengeListElement.onClaim += this.UpdateGrid;
            challengeListElement.Configure(viewModel, AuthenticatePhotonClientResponse.StopAllConnections("", 9158), onPressHandler, onDragHandler);
        }

        // Sorts and lays out the elements that were just spawned.
        UpdateGrid();
    }

    /// <summary>
    /// Rebuilds both collections from the grid's current children, not from the achievement client.
    /// Each child must carry a ChallengeListElement whose view model is an
    /// AchievementChallengeViewModel; otherwise the cast yields null and ChallengeSortFunc throws.
    /// </summary>
    void UpdateGrid()
    {
        viewModels.Clear();
        transformViewModels.Clear();

        List<Transform> allChildren = grid.GetChildList();
        for (int i = 0; i < allChildren.Count; i++)
        {
            var t = allChildren[i];
            var viewModel = t.GetComponentInChildren<ChallengeListElement>().viewModel as AchievementChallengeViewModel;
            viewModels.Add(viewModel);
            // Each child transform is distinct, so Add never meets a duplicate key here.
            transformViewModels.Add(t, viewModel);
        }

        viewModels.Sort(ChallengeSortFunc);

        grid.repositionNow = true;
        // With custom sorting through OnGridCustomSort, the grid lays its children out in the
        // order of the sorted viewModels list.
        grid.sorting = UIGrid.Sorting.Custom;
        // Removing before adding stops repeated UpdateGrid calls from stacking the handler.
        grid.onCustomSort -= OnGridCustomSort;
        grid.onCustomSort += OnGridCustomSort;
        grid.GetComponent<UIScrollView>().ResetPosition();
        grid.repositionNow = true;
    }

    /// <summary>
    /// Compares two grid children by the index of their view models in viewModels. For example,
    /// index 3 against index 0 returns 1, so t1 is placed after t2. A null or unmapped transform
    /// compares as equal.
    /// </summary>
    private int OnGridCustomSort(Transform t1, Transform t2)
    {
        if (t1 != null && t2 != null)
        {
            AchievementChallengeViewModel vm1;
            if (!transformViewModels.TryGetValue(t1, out vm1)) return 0;
            AchievementChallengeViewModel vm2;
            if (!transformViewModels.TryGetValue(t2, out vm2)) return 0;
            int i1 = viewModels.IndexOf(vm1);
            int i2 = viewModels.IndexOf(vm2);
            if (i1 > i2) return 1;
            if (i1 < i2) return -1;
        }
        return 0;
    }

    void UnlockAchievement()
    {
        // Refreshes the notification service's new-achievement count, as the first Setup does.
        Singleton<NotificationService>.Instance.UpdateNewAchievementsNumber();
    }

    /// <summary>
    /// Returns every grid child to the shared pool; it does nothing when the grid reference is
    /// null.
    /// </summary>
    public void ClearGrid()
    {
        if (grid != null)
        {
            foreach (Transform child in grid.GetChildList())
            {
                PoolManager.Pools[DailyChallengesScreen.POOL].Despawn(child);
            }
        }
    }

    /// <summary>
    /// On first use it installs the default chain: progress, then definition order, then status.
    /// For example, two models with equal progress are ordered by definition order, and a 0 from
    /// every comparer returns 0. It throws on a null argument or a null entry in the chain,
    /// reporting the entry's index and the chain length.
    /// </summary>
    public int ChallengeSortFunc(AchievementChallengeViewModel x, AchievementChallengeViewModel y)
    {
        if (challengeSortFuncs == null)
        {
            challengeSortFuncs = new List<Func<AchievementChallengeViewModel, AchievementChallengeViewModel, int>>
            {
                AchievementChallengeViewModel.SimProgressSorter,
                AchievementChallengeViewModel.SimDefOrderSorter,
                AchievementChallengeViewModel.StatusSorter,
            };
        }
        if (challengeSortFuncs == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 9861));
        if (x == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 6137));
        if (y == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 6770));

        for (int i = 0; i < challengeSortFuncs.Count; i++)
        {
            if (challengeSortFuncs[i] == null)
                throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections("", 8582) + i + AuthenticatePhotonClientResponse.StopAllConnections("", 7344) + challengeSortFuncs.Count);

            var res = challengeSortFuncs[i](x, y);
            if (res != 0)
            {
                return res;
            }
        }
        return 0;
    }
}
