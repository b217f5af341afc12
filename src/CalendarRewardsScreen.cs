/*
 * Shows the daily-reward calendar for the player's current login streak and applies the reward
 * results when it opens. OnPush reads the streak and a JSON map of sequence-to-reward versions
 * from the daily-rewards cache, then builds one tile per sequence. It applies each txOutput of the
 * latest daily-rewards response to the item cache and notifications, refreshes stamina and posts
 * an OnDailyReward event. A label counts down to the first day of next month in server time. As an
 * IPopUpManager, a popup manager can queue its opening and hand it a close callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro.Events;
using blackcomb.client.services.dailyRewards;
using blackcomb.common.services.dailyRewards;
using common.x.tinyjson;
using TalviNia.Tags;
using UnityEngine;
using online.common;
using online.common.services.dailyrewards;
using online.common.services.itemtx;
using online.common.services.photon;

public class CalendarRewardsScreen : BlackcombScreen, IPopUpManager
{
    #region Unity references

	[RagTag("Calendar_Grid")] private UIGrid calendarGrid = null;

	[RagTag("Calendar_Grid")] private UIArray calendarArray = null;

	[RagTag("Refresh_Label")] private UILabel refreshLabel = null;

	[RagTag("ItemInfoPanel")] private ItemInfoPanel itemInfoPanel = null;

    #endregion

    #region Instance variables

	/// <summary>
	/// Set once less than a day remains; nothing clears it, so Update then redraws the
	/// hours-and-minutes label every frame.
	/// </summary>
	private bool isToday = false;
    private Action onCloseScreen;

    #endregion

    #region BlackcombScreen interface

	public override void OnPush()
	{
		base.OnPush();
		var cache = BlackcombOnlineManager.Instance.Client.DailyRewardsClient;
		var currentStreak = cache.cache.UserState.loginSequence;

		UpdateTimerLabel();

		var drRewardsVersion = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData("drRewardsVersion");
		Dictionary<string, string> drSequenceToRewardsVersion;
		// Empty or unparseable meta falls back to an empty ordinal map, so GetListOfDrSequences
		// always receives a dictionary.
		if (string.IsNullOrEmpty(cache.cache.UserState.meta))
		{
			drSequenceToRewardsVersion = new Dictionary<string, string>(0, StringComparer.Ordinal);
		}
		else
		{
			try
			{
				drSequenceToRewardsVersion = JSON.Load(cache.cache.UserState.meta).Make<Dictionary<string, string>>();
			}
			catch
			{
				drSequenceToRewardsVersion = new Dictionary<string, string>(0, StringComparer.Ordinal);
			}
		}

		// Sorting by streakSequence puts the tiles in streak order whatever order the helper
		// returns.
		List<DRSequenceDTO> versionedDrSequences = BlackcombDRMetaHelper.GetListOfDrSequences(cache.cache, drSequenceToRewardsVersion, drRewardsVersion).OrderBy(x => x.streakSequence).ToList();
		calendarArray.Generate(versionedDrSequences, (drSeq, tile) =>
														{
															// Each tile gets its sequence, the current streak
															// and ShowInfo as its tap callback.
															tile.GetComponent<CalendarRewardsTile>().Setup(drSeq, currentStreak, ShowInfo);
														}
								);

		// Repositioned after generation so the grid lays out the newly created tiles.
		calendarGrid.Reposition();

		// With no stored response an empty array is used, so the loop is skipped and the event
		// carries no outputs.
		var txOutputs = BlackcombOnlineManager.Instance.LatestDailyRewardsResponse != null ? BlackcombOnlineManager.Instance.LatestDailyRewardsResponse.txOutputs : new ItemTxResponse.TxOutputDTO[0];
		foreach (var txOutput in txOutputs)
		{
			BlackcombOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(txOutput);
			Singleton<NotificationService>.Instance.HandleItemUpdates(txOutput);
		}
		Singleton<NotificationService>.Instance.UpdateFragments();

		// start Update the stamina counter
        var cos = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>(null, false);
        cos.UpdateStaminaDisplay();
        // End Update the stamina counter

		Singleton<EventBus>.Instance.Send(new OnDailyReward(currentStreak, txOutputs));
	}

	private void Update()
	{
		if (isToday)
		{
			UpdateTimerLabel();
		}
	}

	private void UpdateTimerLabel()
	{
        var serverTime = BlackcombOnlineManager.Instance.Client.HealthcheckClient.HealthCheck.serverTime;
        // Wraps December to January: month 12 gives 12 % 12 + 1 = 1, and because 1 < 12 the year
        // is bumped; month 5 gives 6 in the same year.
        var nextMonth = serverTime.Month % 12 + 1;
        var nextMonthYear = (nextMonth < serverTime.Month) ? (serverTime.Year + 1) : serverTime.Year;
		var nextMonthDateTime = new DateTime(nextMonthYear, nextMonth, 1);
		// Time left until midnight that starts next month; for example, server time 31 March 18:30
		// leaves 5 h 30 m.
		var refreshTime = nextMonthDateTime.Subtract(serverTime);
	    
		// At 24 hours or more the label shows whole days (refreshTime.Days); below that it shows
		// hours and minutes.
		if (refreshTime.TotalHours >= 24f)
		{
            refreshLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString(
                                                      AuthenticatePhotonClientResponse.StopAllConnections("", 8080),
                                                      new[] { AuthenticatePhotonClientResponse.StopAllConnections("", 5684) },
                                                      new object[] { refreshTime.Days },
                                                      true);
		}
		else
		{
			isToday = true;
            refreshLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString(
                                                      AuthenticatePhotonClientResponse.StopAllConnections("", 7002),
                                                      new[] { AuthenticatePhotonClientResponse.StopAllConnections("", 7883) },
                                                      new object[] { string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 8367), refreshTime.Hours, refreshTime.Minutes) },
                                                      true);
		}
	}

	public override void OnReturn( UIScreen fromScreen )
	{
		base.OnReturn( fromScreen );

		CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
	}

    #endregion

    #region IPopUpManager interface

    //used by Popup manager. Call this method to give the popup a delegate.
    public void SetCloseAction(Action action)
    {
        // The stored action runs once from OnCloseButtonClick and is then cleared.
        onCloseScreen = action;
    }

    //used by popupmanager. This enqueues the calendar screen.
    public Action GetOpenAction(string key)
    {
        // The key is ignored; every call returns OpenScreen.
        return OpenScreen;
    }

    //the actual method that is enqueued and results in the opening of this screen.
    private void OpenScreen()
    {
        ScreenManager.Instance.PushScreen<CalendarRewardsScreen>();
    }

    #endregion

    #region Button callbacks

    [RagTagButton("Close_Btn")]
	public void OnCloseButtonClick()
	{
		// The screen is popped before the close callback runs, so the popup manager acts after
		// this screen is gone.
		ScreenManager.Instance.PopScreen<CalendarRewardsScreen>();
        if (onCloseScreen != null)
        {
            onCloseScreen();
            // Cleared so that a second close doesn't run the callback again.
            onCloseScreen = null;
        }
	}

	private void ShowInfo(CalendarRewardsTile calendarTile)
	{
		// Null checks let a tile tap do nothing when no info panel is present.
		if (itemInfoPanel != null && calendarTile != null)
		{
			itemInfoPanel.Configure(calendarTile.ItemViewModel);
		}
	}
	#endregion
}
