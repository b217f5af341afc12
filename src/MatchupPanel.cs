/*
 * Each time the panel is enabled it loads opponents behind the loading screen. It asks
 * APVPMatchManager for opponents, passing the client's defeat count and whether to skip the cache.
 * On success, each defender becomes a PvpMatchupViewModel that pairs a UserDefinition with a
 * CharacterViewModel of the assigned Eddie, or with null if the defender has none. The scrollable
 * list is then emptied and refilled with those models.
 */
using System.Collections.Generic;
using UnityEngine;
using blackcomb.common.services.asyncpvp;

/// <summary>
/// The matchup tab of the PvP screen: the opponents the player may attack, one PvpMatchupListElement each.
/// </summary>
public class MatchupPanel : UILoadingPanel
{
	[SerializeField]
	private ScrollableList matchupScrollableList;

	private const string PREFAB_NAME = "PvpMatchupListElement";

	// Set when the screen opens: the next load asks the server rather than the client's cache.
	public bool ForceServerRefresh { get; set; }

	private void OnEnable()
	{
		Refresh();
	}

	private void Refresh()
	{
		// The flag is read and then cleared, so only the first load after it is set goes past the
		// cache; later enables use the cache again.
		bool bypassCache = ForceServerRefresh;
		ForceServerRefresh = false;
		ShowLoadingScreen(() =>
		{
			Singleton<APVPMatchManager>.Instance.GetOpponents(BlackcombOnlineManager.Instance.Client.APVPClient.GetNumberOfDefeats(1), false, bypassCache).WithSuccessHandler((AsyncPVPOpponentsResponse resp) =>
			{
				// A response with no opponents list leaves the entries already shown in place.
				if (resp.opponents != null)
				{
					LoadOpponents(resp.opponents);
				}
			}).Execute(120f);
		});
	}

	private void LoadOpponents(List<AsyncPVPDefenderDTO> opponents)
	{
		List<PvpMatchupViewModel> viewModel = new List<PvpMatchupViewModel>();
		if (opponents != null)
		{
			foreach (AsyncPVPDefenderDTO opponent in opponents)
			{
				UserDefinition user = new UserDefinition();
				user.Initialize(opponent.userId, opponent.playerLevel, opponent.division, opponent.vp, opponent.userInfo, opponent.rank);
				CharacterViewModel eddie = null;
				if (opponent.assignedEddie != null)
				{
					eddie = new CharacterViewModel(opponent.assignedEddie.characterDefId, (int)opponent.assignedEddie.level);
				}
				viewModel.Add(new PvpMatchupViewModel(user, eddie));
			}
		}

		// Checked after the models are built, so a missing list only logs and the panel shows
		// nothing new.
		if (matchupScrollableList == null)
		{
			GARLETORDebug.LogError("Failed to load page because the list prefab could not be loaded");
			return;
		}
		matchupScrollableList.DisposeList();
		matchupScrollableList.LoadList(viewModel, PREFAB_NAME);
	}
}
