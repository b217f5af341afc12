/*
 * Shows the player's PvP defense history: each time the panel is enabled it asks the match manager
 * for the history behind a loading screen, turns the returned attackers into view models and loads
 * them into the scrollable list with the defense row prefab. A player who has never played PvP
 * gets a popup instead, and confirming it returns to the home screen. The edit team button opens
 * the defense team selection screen.
 */
using UnityEngine;
using TalviNia.Tags;
using System.Collections.Generic;
using TalviNia.Analytics;
using online.common.services;

public class DefensePanel : UILoadingPanel {
	#region Inspector Fields
		[SerializeField]
		private ScrollableList historyScrollableList;
	#endregion
	#region Private Consts
		private const string PREFAB_NAME = "PvpDefenseListElement";
	#endregion 
	#region MonoBehaviour
	/// <summary>
	/// The history is requested again on every enable, so reopening the panel shows newly fetched
	/// data.
	/// </summary>
	private void OnEnable() {
		Refresh ();
		}
	#endregion
	#region Private Methods
	private void Refresh() {
		ShowLoadingScreen(() => {
			Singleton<APVPMatchManager>.Instance.GetDefenseHistory().WithSuccessHandler((blackcomb.common.services.asyncpvp.AsyncPVPDefHistoryResponse resp) => {
				// Partial success is handled the same as success. Any result other than these and
				// PLAYER_NEVER_PVPED is ignored here.
				if (resp.result == blackcomb.common.services.asyncpvp.AsyncPVPDefHistoryResult.SUCCESS || resp.result == blackcomb.common.services.asyncpvp.AsyncPVPDefHistoryResult.PARTIAL_SUCCESS) {
					LoadDefenseHistory(resp.Opponents);
				} else if (resp.result == blackcomb.common.services.asyncpvp.AsyncPVPDefHistoryResult.PLAYER_NEVER_PVPED) {
					BlackcombOnlineManager.Instance.Client.APVPClient.SetPlayerLegitimacy("");
					ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("", "", () => {
						Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>();
					}, false, false);
				}
			}).Execute(120f);
		}, 0.75f);
		}

	private void LoadDefenseHistory(System.Collections.Generic.List<blackcomb.common.services.asyncpvp.AsyncPVPAttackerDTO> defenseHistory) {
		List<PvpDefenseHistoryViewModel> viewModel = new List<PvpDefenseHistoryViewModel>();
		if (null != defenseHistory) {
			// Sorts ascending, so the attacker with the smallest lastAttackedTimeInSeconds comes
			// first.
			defenseHistory.Sort((a, b) => a.lastAttackedTimeInSeconds - b.lastAttackedTimeInSeconds); ///Previously came from blaze in this order, including no need to sort. However now it's from photon, not guaranteed result will come in order. 
			ILeanplumVariable enemyInfoOwnerEnabled;
			// The flag stays false when the remote variable is missing, null, empty or not a valid
			// boolean, because bool.TryParse writes false on failure.
			bool isEnemyInfoOwnerEnabled = false;
			if (LeanplumManager.variables.TryGetValue ("enemyInfoOwnerEnabled", out enemyInfoOwnerEnabled)) {
				if (enemyInfoOwnerEnabled != null && !string.IsNullOrEmpty (enemyInfoOwnerEnabled.valueString)) {
					bool.TryParse (enemyInfoOwnerEnabled.valueString, out isEnemyInfoOwnerEnabled);
				}
			}
			foreach (var history in defenseHistory) {
				UserDefinition user = new UserDefinition ();
				user.Initialize (history.userId, history.playerLevel, history.division, history.vp, history.userInfo);
				user.isHighlighted = false;
				viewModel.Add (new PvpDefenseHistoryViewModel (user, history.defenseMatchOutcome, history.revengeMatchOutcome, history.lastAttackedTimeInSeconds, history.matchzReportInstanceID, 
					                history.replayOutdated, isEnemyInfoOwnerEnabled, history.revengeAvailability, history.attackParty));
			}
		}

		// A null history still reaches this point and loads an empty list.
		if (historyScrollableList == null) {
			GARLETORDebug.LogError ("Failed to load page because the list prefab could not be loaded");
			return;
		}
		// Old rows are disposed first so the new rows replace them rather than adding to them.
		historyScrollableList.DisposeList ();
		historyScrollableList.LoadList (viewModel, PREFAB_NAME);
		}
	#endregion
	#region Tagged GameObject Methods
	[RagTagButton("EditTeam_Btn")]
	public void OnEditTeamButton() {
		ScreenManager.Instance.PushScreen<PvpDefenseTeamSelectionScreen>();
		}
	#endregion
	}
