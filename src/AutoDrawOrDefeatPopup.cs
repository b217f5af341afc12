/*
 * Shows a pause-time popup in one of two forms chosen by the payload: an auto-defeat notice with a
 * countdown against projected server time, or an auto-draw offer that shows the turns left and a
 * draw button. Setup must run first. It switches to pause music, fills the labels and, for a
 * defeat, arms the timer that Update checks each frame. When the countdown passes or draw is
 * clicked, the screen pops and the outcome goes to the sim if one is registered. Popping restores
 * the audio.
 */
using UnityEngine;
using System;
using online.common.services;
using online.client.services.healthcheck;
using TalviNia;
using TalviNia.Tags;
using Lornetro;

public class AutoDrawOrDefeatPopup : UIScreen {

    [RagTag("Draw_Btn")]
    private UIButton drawButton;
    [RagTag("Continue_Btn")]
    private UIButton continueButton;
    [RagTag("DescLabel")]
    private UILabel descLabel;
    [RagTag("MessageLabel")]
    private UILabel messageLabel;
    [RagTag("Table")]
    private UIGrid table;

    private bool StartTimer = false;
    private DateTime endTime;

    private AutoDrawOrDefeatPopupPayload payload;

    public void Setup(AutoDrawOrDefeatPopupPayload payload)
    {
        // Cleared first so that a popup set up for a draw does not keep counting down from an
        // earlier defeat.
        StartTimer = false;
        Singleton<AudioManager>.Instance.ConfigurePauseMusic();
        switch (payload.PopupType)
        {
            case PopupType.AutoDefeat:
                continueButton.gameObject.SetActive(true);
                drawButton.gameObject.SetActive(false);
                descLabel.text = LocManager.Instance.GetLocString(kTranslation.AutoDefeat_Title_Language_Key);
                messageLabel.text = LocManager.Instance.GetLocString(kTranslation.AutoDefeat_Description_Language_Key);

                // The deadline is fixed in server time, so a 90-second remainingTime gives a
                // deadline 90 seconds past the current projected server time.
                endTime = ServerTime + payload.remainingTime;
                StartTimer = true;
                break;
            case PopupType.AutoDraw:
                continueButton.gameObject.SetActive(true);
                drawButton.gameObject.SetActive(true);
                descLabel.text = LocManager.Instance.GetLocString(kTranslation.AutoDraw_Title_Language_Key);
                messageLabel.text = string.Format(LocManager.Instance.GetLocString(kTranslation.AutoDraw_Description_Language_Key), payload.turnsLeft);
                break;

        }
        table.Reposition();
    }

    private DateTime ServerTime
    {
        get { return (BlackcombOnlineManager.Instance.Client.HealthcheckClient as IServerDateTimeProvider).ProjectedServerTime.Value; }
    }

    void Update()
    {
        if (StartTimer)
        {
            DateTime now = ServerTime;
            if (now > endTime)
            {
                // Cleared before OnTimeout so that the defeat is reported only once.
                StartTimer = false;
                OnTimeout();
            }
            else
            {
                TimeSpan difference = endTime - now;
                // Minutes come from the whole TotalMinutes, not the minutes component, so 125
                // seconds shows "02:05" and 75 minutes shows "75:00" rather than wrapping.
                string timeString = string.Format("{0:00}:{1:00}", (int)difference.TotalMinutes, difference.Seconds);
                messageLabel.text = string.Format(LocManager.Instance.GetLocString(kTranslation.AutoDefeat_Timer_Language_Key),timeString);

            }
        }
    }

    private void OnTimeout()
    {
        ScreenManager.Instance.PopScreen();
        if (BlackcombServiceLocator.IsRegistered<BlackUnitySim>())
        {
            BlackcombServiceLocator.Get<BlackUnitySim>().LocalPlayerDefeat();
        }
    }
    
    public override void OnPop()
    {
        base.OnPop();
        Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary();
    }

    [RagTagButton("Continue_Btn")]
    public void OnClickContinue()
    {
        ScreenManager.Instance.PopScreen();
    }

    [RagTagButton("Draw_Btn")]
    public void OnClickDraw()
    {
        ScreenManager.Instance.PopScreen();
        if(BlackcombServiceLocator.IsRegistered<BlackUnitySim>())
        {
            BlackcombServiceLocator.Get<BlackUnitySim>().LocalPlayerDraw();
        }
    }
}
