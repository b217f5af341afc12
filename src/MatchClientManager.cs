/*
 * Runs the client side of a match's life with the match service: it starts a quest match, reports
 * its end, and settles story and achievement quests that are started and ended in one call. Each
 * public entry point records its inputs in fields, sets a Waiting flag, and sends a request whose
 * success handler refreshes player, social, deck, tutorial and notification state. Most success
 * handlers then clear the flag, and the start and story paths also publish an event on the
 * EventBus. The end-match request must follow a successful start, because it reads the match id
 * from the client's stored start data and the party size and skill counts gathered since
 * StartMatch. Failures and non-SUCCESS results end in HandleError, which clears the screen stack
 * and shows a popup that resets the app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using blackcomb.client.services.match;
using blackcomb.common.services;
using blackcomb.common.services.hash;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using Lornetro;
using online.client.bootstrap;
using online.common.services.matches;
using UnityEngine;
using Lornetro.Events;
using online.common.services;
using online.common.services.photon;
using TalviNia;
using System.Linq;

public class MatchClientManager : Singleton<MatchClientManager>
{
	private const string MATCH_REGULAR = "";
	private const string MATCH_STORY = "S";
	private const string MATCH_ACHV = "A";


	private BlackcombPartyDTO partyDTO;
	/// <summary>
	/// Rental troopers for the current match, never null after StartMatch because a null argument
	/// is replaced with an empty array.
	/// </summary>
	private RentalTrooperDTO[] trooperDTOs;

	private MatchEndParameters matchEndParms;
	private int questId;
	private int storyId;
	/// <summary>
	/// Retry budget shared by the end-match and end-story failure handlers; StartMatch and
	/// EndStoryQuest set it to failureRetryMax, and EndMatch does not reset it.
	/// </summary>
	private int currentFailureCount;
	/// <summary>
	/// Skill use counts for the current match, keyed "skillDefId|itemDefId" with the count stored
	/// as a decimal string; cleared by StartMatch and sent with the end-match report.
	/// </summary>
	private readonly Dictionary<string, string> usedSkills = new Dictionary<string, string>();
	/// <summary>
	/// Party size plus rental count, fixed at StartMatch and compared against the sim event data in
	/// EndMatch to derive allSurvive.
	/// </summary>
	private int startMatchPartySize;

	public bool WaitingForMatchStart { get; private set; }

	public bool WaitingForMatchEnd { get; private set; }



	private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors("MatchClientManager");

	private const int failureRetryMax = 3;

	public static void ResetStaticVariables()
	{
		SingletonResetStaticVariables();
	}

	public void Initialize()
	{
		// Registers this object with DordaLia's persistent object list so the manager can outlive
		// scene loads.
		DordaLia.NFDontDestroyOnLoadObjects.AddObject( gameObject );
	}


	public void AddSkill(int skillDefId, int itemDefId)
	{
	    // Example: skill 12 used with item 7 gives the key "12|7"; its first use stores "1", and
	    // the next use parses "1" and stores "2".
	    string s = skillDefId + "|" + itemDefId;
	    string skillCount;
	    if (usedSkills.TryGetValue(s, out skillCount))
	    {
	        usedSkills[s] = (int.Parse(skillCount) + 1).ToString();
	    }
	    else
	    {
	        usedSkills[s] = "1";   // 1 is the default
	    }
	}


	/// <summary>
	/// Resets per-match state and returns the start request with its handlers attached, without
	/// calling Execute here, unlike the achievement path.
	/// </summary>
	public IServiceRequest<BlackcombMatchStartResponse> StartMatch(int startQuestId, BlackcombPartyDTO startPartyDTO, RentalTrooperDTO[] troopers = null)
	{
		currentFailureCount = failureRetryMax;
		WaitingForMatchStart = true;
		questId = startQuestId;
		partyDTO = startPartyDTO;
		// Example: a party of 4 with 1 rental trooper gives startMatchPartySize 5.
		startMatchPartySize = partyDTO.GetPartySize();
		if(troopers != null)
		{
			startMatchPartySize += troopers.Length;
		}

        //add rental trooper DTOs to list if they exist, otherwise empty list
		trooperDTOs = troopers ?? new RentalTrooperDTO[0];
		usedSkills.Clear();
		return RequestStartMatch();
	}

	/// <summary>
	/// Pops every screen and overlay, including any BlockingScreen, before showing the popup;
	/// closing the popup resets the app, so no caller needs further cleanup. The type text is
	/// appended to the error string, and every caller passes an empty string.
	/// </summary>
	private void HandleError(DisplayedErrorCodes.DEC errorCode, string type)
	{
		BlackcombScreenManager.PopAllScreensAndOverlays();
		ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(errorCode)+type, ButtonText: "Okay", CallBack: Utility.GameFlowHelpers.ResetApp);
	}

	IServiceRequest<BlackcombMatchStartResponse> RequestStartMatch()
	{
		// The BlockingScreen stays up until a success or failure handler pops it or HandleError
		// clears all screens.
		ScreenManager.Instance.PushScreen<BlockingScreen>();
		Dictionary<string, string> trooperHashes = new Dictionary<string, string>();
		// Sends a hash of each known rental trooper's hardware meta, keyed by the user id as a
		// string; users without meta or without that key are left out.
		foreach (var item in BlackcombSocialFriendsManager.Instance.trooperUserIdtoUserInfo)
		{
			if (item.Value.meta != null && item.Value.meta.ContainsKey(BlackcombFriendsManager.USER_META_HARDWARE))
			{
				trooperHashes.Add(item.Key.ToString(), BlackcombXxHashEx.Hash(item.Value.meta[BlackcombFriendsManager.USER_META_HARDWARE]).ToString());
			}
		}
		// The quest definition decides which team deck tab, gameplay mode and decks go into the
		// deck update sent with the start request.
		var questDef = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId);
		
		var blackcombUpdateTeamDecksRequest = new BlackcombUpdateTeamDecksRequest()
		{
			defaultDeckId = TeamDecksManager.Instance.GetDefaultTeamDeckTab(questDef),
			gameplayMode = TeamDecksManager.Instance.GetGameplayModeFrom(questDef),
			updatedTeamDecks = TeamDecksManager.Instance.GetTeamDecks(questDef)
		};
		
		return BlackcombOnlineManager.Instance.Client.MatchClient.StartMatch(questId, partyDTO, null, blackcombUpdateTeamDecksRequest, trooperDTOs, trooperHashes)
            .WithSuccessHandler(OnMatchStartResponseSuccess)
            .WithFailureHandler(OnMatchStartResponseFailure);
	}

	private bool IsBlockingScreenPushed()
	{
		// Only a BlockingScreen on top of the stack is popped, so the handlers leave any other
		// screen pushed above it in place.
		return ScreenManager.Instance.GetTopScreen() is BlockingScreen;
	} 

	/// <summary>
	/// A transport failure on start is not retried: the handler drops the blocking screen, sets the
	/// shared budget to one below the maximum, shows MACL0 and returns false, unlike the retrying
	/// end handlers, which return true.
	/// </summary>
	private bool OnMatchStartResponseFailure(IRequestInfo failedRequest, int reason, string description)
	{
		if (IsBlockingScreenPushed())
		{
			ScreenManager.Instance.PopScreen<BlockingScreen>();
		}
		currentFailureCount = failureRetryMax -1;	//we've just shown the message
		
		HandleError(DisplayedErrorCodes.DEC.MACL0,string.Empty);
		return false;
	}

	private void HandleMatchStartSuccessFailedResult(BlackcombMatchStartResponse resp)
	{
		// MACL5 is the fallback for UNKNOWN_FAILURE and for any result value not listed in the
		// switch.
		DisplayedErrorCodes.DEC errorCode = DisplayedErrorCodes.DEC.MACL5;
		switch (resp.result)
		{
			case MatchStartResult.CONFIG_VAR_ID_INVALID:
				errorCode = DisplayedErrorCodes.DEC.MACL1;
				break;
			case MatchStartResult.CONFIG_VAR_VALUE_INVALID:
				errorCode = DisplayedErrorCodes.DEC.MACL2;
				break;
			case MatchStartResult.SERVER_UPDATE_NEWER_THAN_CLIENT:
				errorCode = DisplayedErrorCodes.DEC.MACL3;
				break;
			case MatchStartResult.SERVER_UPDATE_OLDER_THAN_CLIENT:
				errorCode = DisplayedErrorCodes.DEC.MACL4;
				break;
			case MatchStartResult.UNKNOWN_FAILURE:
				break;
		}
		HandleError(errorCode, String.Empty);
	}


	/// <summary>
	/// The server can answer without a transport error yet report a failed result, so the result is
	/// checked before any state is updated.
	/// </summary>
	private void OnMatchStartResponseSuccess(BlackcombMatchStartResponse resp)
	{
		TalviNia.Benchmark.SwitchContext(TalviNia.Benchmark.ProfileContext.GAMEPLAY);
		if (resp.result != MatchStartResult.SUCCESS)
		{
			WaitingForMatchStart = false;
			HandleMatchStartSuccessFailedResult(resp);
			return;
		}
		if (IsBlockingScreenPushed())
		{
			ScreenManager.Instance.PopScreen<BlockingScreen>();
		}
		
		// Caches PvP reward data and applies the returned player, user info and team decks before
		// the match starts, so later code sees the server's copies.
		BlackcombOnlineManager.Instance.Client.APVPClient.CachePeriodRewardData(resp.pvpRewardResp);
		
		BlackcombOnlineManager.Instance.Client.PlayerClient.Update(resp.player);
		BlackcombSocialFriendsManager.Instance.UpdateUserInfoCache(resp.updatedUserInfo);
		TeamDecksManager.Instance.UpdateTeamDecks(resp.teamDeckResp);

		// In single player, always perform a sync with the server since we're already about to wait anyways.
		if ( BlackcombOnlineManager.Instance.ShouldDoServerSync() )
		{
			StartCoroutine( WaitForSync(resp) );
		}
		else
		{
			WaitingForMatchStart = false;
			Singleton<EventBus>.Instance.Send(new OnMatchStart(resp, questId));
		}
	}

	/// <summary>
	/// Runs DoServerSync as a separate coroutine on this object and polls ServerSyncInProgress once
	/// per frame; OnMatchStart is only sent once the sync has finished.
	/// </summary>
	IEnumerator WaitForSync( BlackcombMatchStartResponse resp )
	{
		StartCoroutine( BlackcombOnlineManager.Instance.DoServerSync() );
		while ( BlackcombOnlineManager.Instance.ServerSyncInProgress )
			yield return null;

		WaitingForMatchStart = false;
		Singleton<EventBus>.Instance.Send(new OnMatchStart(resp, questId));
	}

	/// <summary>
	/// Builds the end-of-match report from the simulation and keeps it in matchEndParms, so each
	/// retry resends the same parameters.
	/// </summary>
	public IServiceRequest<BlackcombMatchEndResponse> EndMatch(BlackSimManager simManager, SimObjectiveManager simObjectiveManager, GARLETOR.SimEvent simEvent)
	{
		WaitingForMatchEnd = true;

		long matchId = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartDTO.matchId;
		string userId = BlackcombOnlineManager.Instance.Client.AccountsClient.nextUserId;
        Dictionary<long, UserInfo> trooperRentals = BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals;

        // Example: with startMatchPartySize 5, iData {x, y, 5} gives true and {x, y, 4} gives
        // false; an iData with fewer than three entries, or none at all, gives false.
        bool allSurvive = simEvent.iData != null && simEvent.iData.Length >= 3 && (startMatchPartySize <= simEvent.iData[2]);

        string[] rentalTroopers;
        if (trooperRentals != null)
        {
            // Only the id of each rental UserInfo is sent; null rentals produce an empty array
            // rather than null.
            rentalTroopers = trooperRentals.Select(t => t.Value.id).ToArray();  //only care about trooper User ids for the server. UIDs for rentals.
        }
        else
        {
            rentalTroopers = new string[0];
        }
		
        var matchOutcome = simManager.IsLocalPlayerWin() ? MatchOutcome.WIN : MatchOutcome.LOSE;

		var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

        matchEndParms = new MatchEndParameters {
			userId = userId,
			matchId = matchId,
			commandLogData =  simManager.GetCommandLogData(),
			matchOutcome = matchOutcome,
			hash = simManager.ActiveState.Hash,
			frameCount = simManager.ActiveState.CurrentFrame,
			battleReport = simManager.battleReport,
			stats = simObjectiveManager.GetObjectiveStats(),
			completedTutorialIds = tutorialManager.GetUnsentCompletedTutorials(true),
            trooperUserIds = rentalTroopers,
            usedSkills = usedSkills,
            allSurvive = allSurvive,
            scenarioQuestId = simManager.scenarioData.questId
		};

		return RequestEndMatch();
	}

	/// <summary>
	/// Unlike the start, story and achievement requests, this one pushes no BlockingScreen, so
	/// retries do not stack extra screens.
	/// </summary>
	IServiceRequest<BlackcombMatchEndResponse> RequestEndMatch()
	{
		return BlackcombOnlineManager.Instance.Client.MatchClient.EndMatch(matchEndParms)
            .WithFailureHandler(OnEndGameRequestFailure)
            .WithSuccessHandler(OnEndGameRequestSuccess);
	}

	private bool OnEndGameRequestFailure(IRequestInfo failedRequest, int reason, string description)
    {
        // Example: after a fresh StartMatch the budget is 3, so the report is sent up to four
        // times in all before MACL15 is shown. Each retry builds a new request and executes it at
        // once.
        if (currentFailureCount > 0)
		{
			currentFailureCount--;
			RequestEndMatch().Execute();
		}
		else //we've tried enough times forget about it
		{
			if (IsBlockingScreenPushed())
			{
				ScreenManager.Instance.PopScreen<BlockingScreen>();
			}

			currentFailureCount = failureRetryMax -1;	//we've just shown the message
			HandleError(DisplayedErrorCodes.DEC.MACL15,string.Empty);
		}
		return true;
	}
	
	private void HandleEndMatchSuccessResultFailure(BlackcombMatchEndResponse resp)
	{
		// MACL14 covers UNKNOWN_FAILURE and any result not listed below.
		DisplayedErrorCodes.DEC errorCode = DisplayedErrorCodes.DEC.MACL14;
		switch (resp.result)
		{
			case MatchEndResult.CONFIG_VAR_ID_INVALID:
				errorCode = DisplayedErrorCodes.DEC.MACL6;
				break;
			case MatchEndResult.CONFIG_VAR_VALUE_INVALID:
				errorCode = DisplayedErrorCodes.DEC.MACL7;
				break;
			case MatchEndResult.SERVER_UPDATE_NEWER_THAN_CLIENT:
				errorCode = DisplayedErrorCodes.DEC.MACL8;
				break;
			case MatchEndResult.SERVER_UPDATE_OLDER_THAN_CLIENT:
				errorCode = DisplayedErrorCodes.DEC.MACL9;
				break;
			case MatchEndResult.MATCH_ALREADY_REPLAYED_AND_REPORTED:
				errorCode = DisplayedErrorCodes.DEC.MACL10;
				break;
			case MatchEndResult.MATCH_HAS_BEEN_REPLAYED:
				errorCode = DisplayedErrorCodes.DEC.MACL11;
				break;
			case MatchEndResult.MATCH_HASH_MISMATCH:
				errorCode = DisplayedErrorCodes.DEC.MACL12;
				break;
			case MatchEndResult.MATCH_REPLAY_DID_NOT_GIVE_VALID_MATCH_OUTCOME:
				errorCode = DisplayedErrorCodes.DEC.MACL13;
				break;
			case MatchEndResult.UNKNOWN_FAILURE:
				break;
		}
		HandleError(errorCode, string.Empty);
	}

	/// <summary>
	/// On a failed result, HandleError resets the app and WaitingForMatchEnd stays true.
	/// </summary>
	private void OnEndGameRequestSuccess(BlackcombMatchEndResponse resp)
	{
		if (resp.result != MatchEndResult.SUCCESS)
		{
			HandleEndMatchSuccessResultFailure(resp);
			return;
		}
		
		if (IsBlockingScreenPushed())
		{
			ScreenManager.Instance.PopScreen<BlockingScreen>();
		}

		// The event goes out before the tutorial queue is cleared and before the benchmark context
		// returns to FRONTEND.
		Singleton<EventBus>.Instance.Send(new OnMatchEnd(resp));
        

		BlackcombServiceLocator.Get<BlackcombTutorialManager>().ClearUnsentCompletedTutorials();
        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.GAME_END_SERVER_RESPONSE);

		TalviNia.Benchmark.SwitchContext(TalviNia.Benchmark.ProfileContext.FRONTEND);

		// Refreshes skull count, achievement progress, notifications and relation metas, then
		// clears WaitingForMatchEnd last.
		BlackcombOnlineManager.Instance.Client.QuestClient.InvalidateCachedSkullCount();
		AchievementsHandler.Instance().UpdateAchievementProgress();
		Singleton<NotificationService>.Instance.UpdateSecretLocations();
		Singleton<NotificationService>.Instance.UpdateFragments();
		BlackcombSocialFriendsManager.Instance.UpdateRelationMetas(resp.updatedRelations);
		WaitingForMatchEnd = false;
	}

	/// <summary>
	/// Starts and ends a story quest in one request, with its own full retry budget.
	/// </summary>
	public IServiceRequest<BlackcombMatchStartAndEndResponse> EndStoryQuest(int storyId)
	{
		currentFailureCount = failureRetryMax;
		WaitingForMatchEnd = true;
		this.storyId = storyId;
		return RequestEndStoryQuest();
	}

	IServiceRequest<BlackcombMatchStartAndEndResponse> RequestEndStoryQuest()
	{
		// Runs again on each retry, so every attempt pushes another BlockingScreen.
		ScreenManager.Instance.PushScreen<BlockingScreen>();
		var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		int[] completedTutorials = tutorialManager.GetUnsentCompletedTutorials(true);
		return BlackcombOnlineManager.Instance.Client.MatchClient.EndStoryQuest(storyId, completedTutorials)
            .WithFailureHandler(OnEndStoryFailure)
            .WithSuccessHandler(OnEndStorySuccess);
	}

	private bool OnEndStoryFailure(IRequestInfo failedRequest, int reason, string description)
    {
        // Same scheme as OnEndGameRequestFailure: up to failureRetryMax retries, then MACL16 is
        // shown.
        if (currentFailureCount > 0)
		{
			currentFailureCount--;
			RequestEndStoryQuest().Execute();
		}
		else //we've tried enough times forget about it
		{
			if (IsBlockingScreenPushed())
			{
				ScreenManager.Instance.PopScreen<BlockingScreen>();
			}
			
			currentFailureCount = failureRetryMax -1;	//we've just shown the message
			HandleError(DisplayedErrorCodes.DEC.MACL16,string.Empty);
		}
		return true;
	}

	void OnEndStorySuccess(BlackcombMatchStartAndEndResponse resp)
	{
		// The start part is checked before the end part, so a failed start hides any end result.
		if (resp.startResponse.result != MatchStartResult.SUCCESS)
		{
			HandleMatchStartSuccessFailedResult(resp.startResponse);
			return;
		}

		if (resp.endResponse.result != MatchEndResult.SUCCESS)
		{
			HandleEndMatchSuccessResultFailure(resp.endResponse);
			return;
		}
		
		if (IsBlockingScreenPushed())
		{
			ScreenManager.Instance.PopScreen<BlockingScreen>();
		}

		StartCoroutine(HandleStoryQuestEndAsync(resp));
		
	}

	/// <summary>
	/// Syncs with the server only when ShouldDoServerSync says so, then clears sent tutorials,
	/// refreshes quest and notification state, sends OnStoryEnd, and only then clears
	/// WaitingForMatchEnd.
	/// </summary>
	IEnumerator HandleStoryQuestEndAsync(BlackcombMatchStartAndEndResponse resp)
	{
		// In single player, always perform a sync with the server since we're already about to wait anyways.
		if ( BlackcombOnlineManager.Instance.ShouldDoServerSync() )
		{
			StartCoroutine( BlackcombOnlineManager.Instance.DoServerSync() );
			while ( BlackcombOnlineManager.Instance.ServerSyncInProgress )
				yield return null;
		}

		BlackcombServiceLocator.Get<BlackcombTutorialManager>().ClearUnsentCompletedTutorials();

		BlackcombOnlineManager.Instance.Client.QuestClient.InvalidateCachedSkullCount();
		AchievementsHandler.Instance().UpdateAchievementProgress();
		Singleton<NotificationService>.Instance.UpdateSecretLocations();
		Singleton<NotificationService>.Instance.UpdateFragments();

		Singleton<EventBus>.Instance.Send(new OnStoryEnd(resp));

		WaitingForMatchEnd = false;
	}


	/// <summary>
	/// Unlike the other entry points, this builds and executes its request itself, returns nothing,
	/// and does not reset the retry budget.
	/// </summary>
	public void EndAchievementQuest(int questId)
	{
		WaitingForMatchEnd = true;
        this.questId = questId;
		RequestEndAchievementQuest();
	}

	void RequestEndAchievementQuest()
	{
		ScreenManager.Instance.PushScreen<BlockingScreen>();
		var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		// Passes false to GetUnsentCompletedTutorials, where the match and story paths pass true.
		int[] completedTutorials = tutorialManager.GetUnsentCompletedTutorials(false);

		var serviceRequest = BlackcombOnlineManager.Instance.Client.MatchClient.EndAchievementQuest(questId, completedTutorials);
        serviceRequest.WithFailureHandler(OnEndAchievementFailure)
            .WithSuccessHandler(OnEndAchievementSuccess)
            .Execute();
	}

	/// <summary>
	/// Makes no retry; HandleError also clears the BlockingScreen pushed by the request.
	/// </summary>
	bool OnEndAchievementFailure(IRequestInfo failedRequest, int reason, string description)
	{
        HandleError(DisplayedErrorCodes.DEC.MACL17, string.Empty);
		
		return true;
	}

    /// <summary>
    /// Applies the same refreshes as the story path, but with no server sync, no result checks and
    /// no event.
    /// </summary>
    void OnEndAchievementSuccess(BlackcombMatchStartAndEndResponse resp)
    {
        if (IsBlockingScreenPushed())
        {
            ScreenManager.Instance.PopScreen<BlockingScreen>();
        }

        BlackcombServiceLocator.Get<BlackcombTutorialManager>().ClearUnsentCompletedTutorials();

        BlackcombOnlineManager.Instance.Client.QuestClient.InvalidateCachedSkullCount();
	    AchievementsHandler.Instance().UpdateAchievementProgress();
	    Singleton<NotificationService>.Instance.UpdateSecretLocations();
	    Singleton<NotificationService>.Instance.UpdateFragments();

        WaitingForMatchEnd = false;
    }
}
