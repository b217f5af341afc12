/*
 * Handles a successful start call as a coroutine. It first applies the response's player,
 * tutorial, deck, challenge, sacrifice, daily reward and schedule data to the client and managers.
 * It then waits for Fyber and the IAP manager to start, and after that starts the social clients
 * and the remaining services. IsStartCallCompleted is set and onPlayerStartSucceed is invoked only
 * at the end, so listeners see a fully populated client.
 */
using System.Collections;
using blackcomb.common.services;

public partial class BlackcombLoginFlow
{
	private IEnumerator SequencedStartSuccess(BlackcombStartResponse resp)
	{
		var client = BlackcombOnlineManager.Instance.Client;
		// Sections of the response may be null; each one is applied only when present.
		if (resp.player != null)
			client.PlayerClient.Update(resp.player);
		// The tutorials and the player's progress through them (read from the player just set), on the game's data.
		BlackcombServiceLocator.Get<BlackcombTutorialManager>().Initialize(GameLoader.DataManager);
		if (resp.teamDecksResponse != null)
			Singleton<TeamDecksManager>.Instance.UpdateTeamDecks(resp.teamDecksResponse);
		if (resp.challengeResponse != null)
			client.ChallengesClient.UpdateChallengeData(resp.challengeResponse);
		if (resp.sacrificeData != null)
			Singleton<SacrificeManager>.Instance.UpdateSacrificeData(resp.sacrificeData);
		if (resp.startDailyRewardsResponse != null)
		{
			client.DailyRewardsClient.Start(resp.startDailyRewardsResponse);
			BlackcombOnlineManager.Instance.SetDailyRewardsResponse(resp.startDailyRewardsResponse);
		}

		if (resp.eventScheduleGetResponse != null && resp.eventScheduleGetResponse.schedules != null)
			client.ScheduleClient.CacheScheduleData(resp.eventScheduleGetResponse.schedules);

		// The two waits run one after the other, and social setup starts only after both
		// coroutines finish.
		yield return StartCoroutine(StartAndWaitForFyber());
		yield return StartCoroutine(StartAndWaitForIAPManager(resp));

		StartSocial(resp);
		Singleton<SpecialOffersManager>.Instance.InitializeCache();
		Singleton<NotificationService>.Instance.Initialize(ServiceLocator.Get<SettingsService>());

		IsStartCallCompleted = true;
		UnityEngine.Debug.Log("BlackcombLoginFlow: start call completed for user " + BlackcombOnlineManager.Instance.LoginUserId);

		if (onPlayerStartSucceed != null)
			onPlayerStartSucceed();
	}

	// Friends, invitations and gifts, for the logged-in player, from the start response.
	public void StartSocial(BlackcombStartResponse resp)
	{
		var client = BlackcombOnlineManager.Instance.Client;
		// The relation response is passed as is, while the invitation response below is checked
		// for null first.
		client.RelationClient.Start(resp.relationGetResponse);
		if (resp.invitationGetResponse != null)
			client.InvitationClient.Start(resp.invitationGetResponse);
		BlackcombOnlineManager.Instance.GiftingController.Start(resp.startGiftingSystemResponse);
		// The managers start only after their clients have received the response data.
		Singleton<RelationManager>.Instance.StartManager(client.RelationClient);
		Singleton<InvitationManager>.Instance.StartManager(client.InvitationClient);
		Singleton<BlackcombSocialFriendsManager>.Instance.Initialize();
	}
}
