/*
 * Asks the server to start the player's daily rewards and blocks the UI while the request is in
 * flight. TryStartDailyRewards checks a player flag, a remote-config switch and
 * IsWaitingForResponse, then calls CollectDailyRewards. That method disables input, pushes a
 * BlockingScreen and sends the unsent completed tutorial ids with the request. Both handlers
 * restore input and pop the blocking screen. Success stores the response and can open the calendar
 * screen; failure shows a one-button error popup wired to reset the app.
 */
using Lornetro.Events;
using blackcomb.client.services.dailyRewards;
using blackcomb.common.services.dailyRewards;
using blackcomb.common.services.tutorial;
using TalviNia;
using TalviNia.Analytics;
using online.client;
using online.client.services.dailyrewards;
using online.common;
using online.common.services.itemtx;
using online.common.services.photon;

public class BlackcombDailyRewardsManager
{
	private readonly BlackcombTutorialManager tutorialManager = null;

    /// <summary>
    /// Set just before the request is sent and cleared by the handlers; while it is true,
    /// TryStartDailyRewards starts nothing.
    /// </summary>
    public bool IsWaitingForResponse { get; private set; }

    /// <summary>
    /// Built once for the type and shared by every instance; the failure handler reads the
    /// displayed error text from it.
    /// </summary>
    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors(AuthenticatePhotonClientResponse.StopAllConnections("", 8539));

	public BlackcombDailyRewardsManager()
	{
		tutorialManager =ServiceLocator.Get<BlackcombTutorialManager>();
	}

	public bool IsBlackcombDailyRewardsAvailable
	{
		get
		{
			bool variable = false;
			// If the remote value doesn't parse as a boolean, variable stays false and the feature
			// is reported unavailable.
			bool.TryParse(LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", 7623)].valueString, out variable);
			return Singleton<LeanplumManager>.Exists && Singleton<LeanplumManager>.Instance.initialized && variable;
		}
	}

	public void TryStartDailyRewards(bool showCalendarPopup = false)
	{
		if (!BlackcombOnlineManager.Instance.Client.PlayerClient.Player.canCollectDailyRewards && IsBlackcombDailyRewardsAvailable && !IsWaitingForResponse)
		{
			CollectDailyRewards(showCalendarPopup);
		}
	}

	private void CollectDailyRewards(bool showCalendarPopup)
	{
		// Set before any asynchronous work, so a second TryStartDailyRewards during the round trip
		// is rejected.
		IsWaitingForResponse = true;
		// Start DailyRewards

		BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(false, true);
		ScreenManager.Instance.PushScreen<BlockingScreen>();

		BlackcombTutorialDTO request = new BlackcombTutorialDTO()
		{
			completedTutorialIds = tutorialManager.GetUnsentCompletedTutorials()
		};
		BlackcombOnlineManager.Instance.Client.ServicesClient
			.BlackcombStartDailyRewards(request, 0, null, AuthenticatePhotonClientResponse.StopAllConnections("", 6847))
			.WithSuccessHandler(resp =>
									{
										BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(true, true);
										ScreenManager.Instance.PopScreen<BlockingScreen>();

										if (resp == null)
										{
											return;
										}
										// Stored here so CalendarRewardsScreen.OnPush can read its
										// txOutputs through LatestDailyRewardsResponse.
										BlackcombOnlineManager.Instance.SetDailyRewardsResponse(resp.dailyRewardsResponse);
										if (showCalendarPopup)
										{
											ScreenManager.Instance.PushScreen<CalendarRewardsScreen>();
										}
										IsWaitingForResponse = false;
									})
			.WithFailureHandler((failedRequest, reason, description) =>
								 {
									 BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(true, true);
									 ScreenManager.Instance.PopScreen<BlockingScreen>();

									 var pops = BentoSocialUI.PopupOneButton();
									 pops.FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLDA0), AuthenticatePhotonClientResponse.StopAllConnections("", 8550), AuthenticatePhotonClientResponse.StopAllConnections("", 5215), Utility.GameFlowHelpers.ResetApp);
									 IsWaitingForResponse = false;
									 return true;
								 })
			.Execute(120.0f);
		// End DailyRewards
	}
}
