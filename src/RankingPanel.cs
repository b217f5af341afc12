/*
 * Fills the ranking list each time the panel is enabled. Behind the loading screen it asks the PvP
 * match manager for the ranking, and on a successful response turns each player into a view model,
 * marks the logged-in player as centered and replaces the list's contents.
 */
using System.Collections.Generic;
using UnityEngine;
using blackcomb.common.services.asyncpvp;

/// <summary>
/// The ranking tab of the PvP screen: the players by victory points, one PvpRankingListElement each, the player's own
/// centered.
/// </summary>
public class RankingPanel : UILoadingPanel
{
	[SerializeField]
	private ScrollableList rankingScrollableList;

	private const string PREFAB_NAME = "PvpRankingListElement";

	private void OnEnable()
	{
		ShowLoadingScreen(() =>
		{
			Singleton<APVPMatchManager>.Instance.GetRanking().WithSuccessHandler((AsyncPVPRankingResponse resp) =>
			{
				if (resp.result == AsyncPVPRankingResponse.Result.Success)
				{
					LoadRanking(resp.opponents);
				}
			}).Execute(120f);
		});
	}

	private void LoadRanking(List<AsyncPVPRankingPlayerDTO> players)
	{
		string self = BlackcombOnlineManager.Instance.LoginUserId;
		List<PvpRankingViewModel> viewModel = new List<PvpRankingViewModel>();
		// A null player list gives an empty ranking instead of an exception, and the list is still
		// cleared.
		foreach (AsyncPVPRankingPlayerDTO player in players ?? new List<AsyncPVPRankingPlayerDTO>())
		{
			UserDefinition user = new UserDefinition();
			user.Initialize(player.userId, player.playerLevel, player.division, player.vp, player.userInfo, player.rank);
			// The user id is compared as text with LoginUserId, and only an exact string match
			// sets isCentered.
			viewModel.Add(new PvpRankingViewModel(user) { isCentered = player.userId.ToString() == self });
		}
		rankingScrollableList.DisposeList();
		rankingScrollableList.LoadList(viewModel, PREFAB_NAME);
	}
}
