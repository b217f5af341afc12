/*
 * Popup for refreshing an opponent list. Setup stores the refresh callback and hooks timerLabel
 * and UpdateRefreshButton into the shared refresh timer. Clicking the button runs the callback and
 * then closes the popup, and closing unhooks both before popping the screen. Setup must run before
 * any click, since OnRefresh is invoked without a check.
 */
using System;
using UnityEngine;
using TalviNia;
using TalviNia.Tags;
using Lornetro;

public class TimedRefreshPopup : BlackcombScreen
{
	[RagTag("DescLabel")]
	UILabel descriptionLabel;

	[RagTag("ButtonLabel")]
	UILabel buttonLabel;
	
	[RagTag("Timer")]
	UILabel timerLabel;

	[RagTag("Cost_Icon")]
	GameObject costIcon;

	[RagTag("CostButtonLabel")]
	UILabel costButtonLabel;

	Action OnRefresh;

	bool backButtonTriggersButton = false;

	public void Setup(Action onRefresh)
	{
		OnRefresh = onRefresh;

		APVPMatchManager.Instance._RefreshTimer.AddLabelListener(timerLabel);
		APVPMatchManager.Instance._RefreshTimer.OnTimeUp += UpdateRefreshButton;

		// While the timer is counting down, the paid description is shown along with the cost
		// icon, cost label and timer; otherwise only the free description appears.
		bool paid = APVPMatchManager.Instance._RefreshTimer._isCountDown;

		descriptionLabel.text = paid ?
			LocManager.Instance.GetLocString(Loc.kKEY_PVP_REFRESH_PAID_DESCRIPTION) : LocManager.Instance.GetLocString(Loc.kKEY_PVP_REFRESH_FREE_DESCRIPTION);

		costIcon.SetActive(paid);
		costButtonLabel.gameObject.SetActive(paid);
		costButtonLabel.text = APVPVars.OpponentListRefreshCost.ToString();

		timerLabel.gameObject.SetActive(paid);
	}

	void UpdateRefreshButton()
	{
		// Runs when the timer fires OnTimeUp, hiding the cost and timer elements that Setup
		// showed.
		timerLabel.gameObject.SetActive(false);
		costButtonLabel.gameObject.SetActive(false);
		costIcon.SetActive(false);
		buttonLabel.alignment = NGUIText.Alignment.Right;
	}
		
	[RagTagButton("Button")]
	public void OnRefreshClick()
	{
		// Clicks that arrive after the popup object is inactive do nothing.
		if (!gameObject.activeSelf)
			return;

		OnRefresh();
		OnCloseClick();

	}

	[RagTagButton("Close_Btn")]
	public void OnCloseClick()
	{
		APVPMatchManager.Instance._RefreshTimer.RemoveLabelListener(timerLabel);
		// This undoes the subscriptions made in Setup, so the shared timer stops updating this
		// label and stops calling back into a popped screen.
		APVPMatchManager.Instance._RefreshTimer.OnTimeUp -= UpdateRefreshButton;
		ScreenManager.Instance.PopScreen();
	}
}
