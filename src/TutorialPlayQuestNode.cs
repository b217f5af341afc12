/*
 * Starts a tutorial quest match on the server and keeps the node RUNNING until the reply arrives.
 * On the first tick, while _matchStartResult is None, Tick builds a party from the inventory
 * characters and calls CallMatchStart. CallMatchStart sets the field to Waiting, and its success
 * or failure callback later sets Success or Failed. Later ticks read that shared field: Failed
 * shows an error popup and fails the node, while Success broadcasts the quest start and loads
 * gameplay. Nothing in this class sets the field back to None, so one node instance issues at most
 * one match-start request.
 */
using TalviNia;
using BTree;
using Lornetro;
using Lornetro.Events;
using online.common;
using online.client.bootstrap;
using online.common.services.photon;
using blackcomb.common.services.match;


public class TutorialPlayQuestNode : BehaviourTreeNode
{
	public int presentEddieId;
	public int ally1Id;
	public int ally2Id;
	
	public int questId;
	/// <summary>
	/// Progress of the match start, holding one of the Result values; Tick's first pass and the
	/// network callbacks both write it.
	/// </summary>
	int _matchStartResult;

	/// <summary>
	/// States for _matchStartResult; None means no request has been sent yet.
	/// </summary>
	private static class Result
	{
		public const int None = 0;
		public const int Waiting = 1;
		public const int Success = 2;
		public const int Failed = 3;
	}

	private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors(DisplayedErrorCodes.DisplayedErrors.TUPL0);

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialPlayQuestNode: {0}", questId);
		}

		using (Benchmark.Start(".Tick"))
		{
			if (_matchStartResult == Result.None)
			{
				// Do the match start
				var characterItems = InventoryTools.GetAllCharacters();

				// Failing here sends no request and leaves _matchStartResult at None, so a later
				// tick goes through the party-building pass again.
				if (characterItems == null || characterItems.Count == 0)
				{
					// Early back out - Likely tutorial is playing while not logged in.
					return STATUS.STATE_FAILED;
				}

				blackcomb.common.services.players.BlackcombPartyDTO newPartyDTO = new blackcomb.common.services.players.BlackcombPartyDTO();
				// If several inventory items share presentEddieId, the last one in the list wins.
				for (int i = 0; i < characterItems.Count; i++)
				{
					if (characterItems[i].itemDef_id == presentEddieId)
					{
						newPartyDTO.eddie1SlotSequence = characterItems[i].itemSlotSequence;
					}
				}
				
				// Default to the first character in the inventory
				if (!newPartyDTO.eddie1SlotSequence.HasValue)
					newPartyDTO.eddie1SlotSequence = characterItems[0].itemSlotSequence;
				
				// Set ally 1/2 Id if present
				if (ally1Id > 0 || ally2Id > 0)
				{
					if (characterItems != null && characterItems.Count > 0)
					{
						for (int i = 0; i < characterItems.Count; i++)
						{
							// Because of the else-if, an item whose id matches both ally1Id and
							// ally2Id fills only ally1; a later match for the same id overwrites
							// an earlier one.
							if (characterItems[i].itemDef_id == ally1Id) {
								newPartyDTO.ally1SlotSequence = characterItems[i].itemSlotSequence;
							} else if (characterItems[i].itemDef_id == ally2Id){
								newPartyDTO.ally2SlotSequence = characterItems[i].itemSlotSequence;
							}
						}
						// An ally id that is set but not owned falls back to the first inventory
						// character.
						if (ally1Id > 0)
						{
							if (!newPartyDTO.ally1SlotSequence.HasValue) {
								newPartyDTO.ally1SlotSequence = characterItems[0].itemSlotSequence;
							}
						}
						if (ally2Id > 0)
						{
							// Ally 2 falls back to the second character only when the inventory
							// holds at least two; with one character, ally2SlotSequence stays
							// unset.
							if (!newPartyDTO.ally2SlotSequence.HasValue && characterItems.Count > 1) {
								newPartyDTO.ally2SlotSequence = characterItems[1].itemSlotSequence;
							}
						}
					}
				}
				
				// CallMatchStart sets Waiting before it returns, so the check below reports
				// RUNNING on this same tick.
				CallMatchStart(questId, newPartyDTO);
			}

			// Both Waiting and None keep the node running; only the request callbacks move the
			// field to Success or Failed.
			if (_matchStartResult == Result.Waiting || _matchStartResult == Result.None)
			{
				return STATUS.STATE_RUNNING;
			}
			else if (_matchStartResult == Result.Failed)
			{
				// On failure, every screen and overlay is popped, and then an error popup is
				// pushed whose action resets the app.
				BlackcombOnlineManager.Instance.HandleServerError(ApplicationCode.None);

				BlackcombScreenManager.PopAllScreensAndOverlays();
				
				ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(
					_dErr.GetString(DisplayedErrorCodes.DEC.TUPL0), 
					DisplayedErrorCodes.ER.GENERIC_PLEASE_RESTART,
					DisplayedErrorCodes.ER.GENERIC_RETURN_TO_TITLE, 
					Utility.GameFlowHelpers.ResetApp);
				
				return STATUS.STATE_FAILED;
			}

			// Reached only when the field is Success.
			Logger.InfoFormat("TutorialPlayQuestNode - Have Result");
			
			// Get current event sim definition
			SimQuestDefinition questDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
			Singleton<EventBus>.Instance.Send(new Lornetro.Events.OnQuestStarted(questDef));

			GameplayScreensLoader.LoadGameplaySceneIfReady();

			return STATUS.STATE_COMPLETE;
		}
	}

	/// <summary>
	/// Sends the match-start request at most once, because the guard returns unless
	/// _matchStartResult is None. Before sending, it stops the music, hides the currency overlay,
	/// disables input and pushes a BlockingScreen. Both handlers re-enable input and pop those
	/// screens, so every outcome has to pass through one of them.
	/// </summary>
	void CallMatchStart(int questId, blackcomb.common.services.players.BlackcombPartyDTO partyDTO)
	{
		using (Benchmark.Start(".CallMatchStart"))
		{
			if (_matchStartResult != Result.None)
			{
				return;
			}

			Logger.Info("TutorialPlayQuestNode - Starting World Challenge");

			_matchStartResult = Result.Waiting;

			Singleton<AudioManager>.Instance.StopMusic(false);

			ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();

			ScreenManager.Instance.DisableInput();
			ScreenManager.Instance.PushScreen<BlockingScreen>();

            // The direct cast throws on a wrong type, unlike the `as` lookup in Tick. The team
            // deck cache is updated with a one-element party array before the request goes out.
            SimQuestDefinition questDef = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId);
            Singleton<TeamDecksManager>.Instance.UpdateLocalCachedTeamDeck(questDef, 0, new blackcomb.common.services.players.BlackcombPartyDTO[1] { partyDTO });

			Singleton<MatchClientManager>.Instance.StartMatch(questId, partyDTO, null)
				
				.WithSuccessHandler((resp) =>
				{
					Logger.Info("TutorialPlayQuestNode - UnityGameSyncCommandListener: BlackcombMatchStartResponse - SUCCESS");

					ScreenManager.Instance.EnableInput();
					ScreenManager.Instance.PopScreen<BlockingScreen>();
					ScreenManager.Instance.PopAllScreens();

					// A reply that arrives with a non-SUCCESS result ends in the same Failed state
					// as a transport failure.
					if (resp.result == BlackcombMatchStartResponse.Result.SUCCESS)
					{
						_matchStartResult = Result.Success;
					}
					else
					{
						_matchStartResult = Result.Failed;
					}
			
					return;
				})

				.WithFailureHandler((reqInfo, reason, desc) =>
				{
					Logger.Warning("TutorialPlayQuestNode - UnityGameSyncCommandListener: BlackcombMatchStartResponse - FAIL");

					ScreenManager.Instance.EnableInput();
					ScreenManager.Instance.PopScreen<BlockingScreen>();
					ScreenManager.Instance.PopAllScreens();

					_matchStartResult = Result.Failed;
               
					return true;
				})

				.Execute(120);
		}
	}
}
