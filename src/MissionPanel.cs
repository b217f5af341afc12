/*
 * Fills an NGUI grid with one pooled mission element per challenge group and keeps the elements
 * ordered. Populate merges completed and open challenges and keeps, for each group, the definition
 * with the lowest order. It spawns an element for each kept definition and wires the element's
 * claim event to UpdateGrid. UpdateGrid rebuilds the view-model list from the grid's children,
 * sorts it with ChallengeSortFunc, and makes the grid's custom sort follow that list. Setup
 * populates only on its first call after Reset, and later calls just re-sort.
 */
using System.Collections.Generic;
using Lornetro;
using blackcomb.common.services.missionChallenge;
using PathologicalGames;
using UnityEngine;

public class MissionPanel : MonoBehaviour
{
	/// <summary>
	/// Holds the lowest order seen so far for one group and the definition that had it.
	/// </summary>
	private class OrderChallenge
	{
		public int order;

		public SimMissionChallengesDefinition challenge;
	}

	/// <summary>
	/// Set after the first populate; Reset clears it so the next Setup rebuilds the grid from
	/// scratch.
	/// </summary>
	private bool isSetup;

	[TalviNia.Tags.RagTag("Grid")]
	private UIGrid grid;

	/// <summary>
	/// The sorted order of the current elements, which OnGridCustomSort reads by index.
	/// </summary>
	private List<MissionChallengeViewModel> viewModels = new List<MissionChallengeViewModel>();

	/// <summary>
	/// Lets the grid comparer, which receives transforms, find each child's view model and from it
	/// the list position.
	/// </summary>
	private Dictionary<Transform, MissionChallengeViewModel> transformViewModels = new Dictionary<Transform, MissionChallengeViewModel>();

	/// <summary>
	/// Left null, it is filled on the first comparison; the comparers run in list order and the
	/// first non-zero result wins.
	/// </summary>
	public List<System.Func<MissionChallengeViewModel, MissionChallengeViewModel, int>> challengeSortFuncs;

	public void Reset()
	{
		isSetup = false;
	}

	public void Setup(System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
	{
		if (!isSetup)
		{
			Populate(onPressHandler, onDragHandler);
			Singleton<NotificationService>.Instance.UpdateNewMissionsNumber();
			isSetup = true;
		}
		else
		{
			UpdateGrid();
		}
	}

	private void Populate(System.Action<bool, ChallengeRewardElement> onPressHandler, System.Action<Vector2, ChallengeRewardElement> onDragHandler)
	{
		ClearGrid();
		Dictionary<string, OrderChallenge> dictionary = new Dictionary<string, OrderChallenge>();
		blackcomb.client.services.missionChallenge.MissionChallengeClient missionChallengeClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.MissionChallengeClient;
		List<blackcomb.common.services.missionChallenge.MissionChallengeDto> list = new List<blackcomb.common.services.missionChallenge.MissionChallengeDto>();
		// Completed challenges go in first, and a definition replaces the kept one only on a
		// strictly lower order, so ties keep the first one seen. For example, group orders 3
		// (completed), 1 (open) and 1 (open) keep the first open one.
		list.AddRange(missionChallengeClient.CompletedChallenges.Values);
		list.AddRange(missionChallengeClient.OpenChallenges.Values);
		List<blackcomb.common.services.missionChallenge.MissionChallengeDto>.Enumerator enumerator = list.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Lornetro.SimMissionChallengesDefinition missionChallengeSimDef = blackcomb.common.services.challenges.ChallengeHelpers.GetMissionChallengeSimDef(enumerator.Current.Challenge);
			if (dictionary.TryGetValue(missionChallengeSimDef.group, out OrderChallenge value))
			{
				if (missionChallengeSimDef.order < value.order)
				{
					value.order = missionChallengeSimDef.order;
					value.challenge = missionChallengeSimDef;
				}
			}
			else
			{
				dictionary.Add(missionChallengeSimDef.group, new OrderChallenge
				{
					order = missionChallengeSimDef.order,
					challenge = missionChallengeSimDef
				});
			}
		}
		// Built here from the reduced groups, then rebuilt by UpdateGrid from the spawned
		// children.
		viewModels.Clear();
		Dictionary<string, OrderChallenge>.ValueCollection.Enumerator orderChallengeEnumerator = dictionary.Values.GetEnumerator();
		while (orderChallengeEnumerator.MoveNext())
		{
			viewModels.Add(new MissionChallengeViewModel(orderChallengeEnumerator.Current.challenge));
		}
		foreach (MissionChallengeViewModel item in viewModels)
		{
			Transform transform = PoolManager.Pools[DailyChallengesScreen.POOL].Spawn(DailyChallengesScreen.MISSION_ELEMENT, grid.transform.position, Quaternion.identity, grid.transform);
			// Scale is set to one so each spawned instance starts at unit scale under the grid.
			transform.localScale = Vector3.one;
			ChallengeListElement component = transform.GetComponent<ChallengeListElement>();
			// Removing before adding leaves exactly one UpdateGrid subscription even when a pooled
			// element is reused.
			component.onClaim -= UpdateGrid;
			component.onClaim += UpdateGrid;
			component.Configure(item, "", onPressHandler, onDragHandler);
		}
		UpdateGrid();
	}

	private void UpdateGrid()
	{
		viewModels.Clear();
		transformViewModels.Clear();
		// Each child is expected to hold a ChallengeListElement whose viewModel is a
		// MissionChallengeViewModel; a null view model makes ChallengeSortFunc throw during Sort.
		List<Transform> childList = grid.GetChildList();
		for (int i = 0; i < childList.Count; i++)
		{
			Transform key = childList[i];
			MissionChallengeViewModel component = key.GetComponentInChildren<ChallengeListElement>().viewModel as MissionChallengeViewModel;
			viewModels.Add(component);
			transformViewModels.Add(key, component);
		}
		// The grid later reads this sorted order through OnGridCustomSort.
		viewModels.Sort(ChallengeSortFunc);
		grid.repositionNow = true;
		grid.sorting = UIGrid.Sorting.Custom;
		// Unsubscribing first keeps repeated UpdateGrid calls from stacking the handler.
		grid.onCustomSort -= OnGridCustomSort;
		grid.onCustomSort += OnGridCustomSort;
		grid.GetComponent<UIScrollView>().ResetPosition();
		grid.repositionNow = true;
	}

	/// <summary>
	/// Ranks two children by their index in viewModels, and unknown or null transforms compare as
	/// equal. For example, indexes 2 and 0 return 1, placing t1 after t2.
	/// </summary>
	private int OnGridCustomSort(Transform t1, Transform t2)
	{
		if (t1 != null && t2 != null)
		{
			if (!transformViewModels.TryGetValue(t1, out MissionChallengeViewModel value))
			{
				return 0;
			}
			if (!transformViewModels.TryGetValue(t2, out MissionChallengeViewModel secondViewModel))
			{
				return 0;
			}
			int firstIndex = viewModels.IndexOf(value);
			int secondIndex = viewModels.IndexOf(secondViewModel);
			if (firstIndex > secondIndex)
			{
				return 1;
			}
			if (firstIndex < secondIndex)
			{
				return -1;
			}
		}
		return 0;
	}

	public void ClearGrid()
	{
		if (grid != null)
		{
			foreach (Transform child in grid.GetChildList())
			{
				// Returns every child to the pool; viewModels and transformViewModels are rebuilt
				// by the next UpdateGrid.
				PoolManager.Pools[DailyChallengesScreen.POOL].Despawn(child);
			}
		}
	}

	/// <summary>
	/// Compares by progress first, then by definition order, then by status. Two models equal on
	/// progress and order are decided by StatusSorter, and the result is 0 when all three tie.
	/// </summary>
	public int ChallengeSortFunc(MissionChallengeViewModel x, MissionChallengeViewModel y)
	{
		if (challengeSortFuncs == null)
		{
			challengeSortFuncs = new List<System.Func<MissionChallengeViewModel, MissionChallengeViewModel, int>>();
			challengeSortFuncs.Add(MissionChallengeViewModel.SimProgressSorter);
			challengeSortFuncs.Add(MissionChallengeViewModel.SimDefOrderSorter);
			challengeSortFuncs.Add(MissionChallengeViewModel.StatusSorter);
		}
		if (challengeSortFuncs == null)
		{
			throw new System.Exception("challengeSortFuncs became null how is that possible?!");
		}
		if (x == null)
		{
			throw new System.Exception("x is null");
		}
		if (y == null)
		{
			throw new System.Exception("y is null");
		}
		for (int i = 0; i < challengeSortFuncs.Count; i++)
		{
			if (challengeSortFuncs[i] == null)
			{
				throw new System.Exception("MissionSortFunc: " + i + "/" + challengeSortFuncs.Count + "is null");
			}
			int comparison = challengeSortFuncs[i](x, y);
			if (comparison != 0)
			{
				return comparison;
			}
		}
		return 0;
	}
}
