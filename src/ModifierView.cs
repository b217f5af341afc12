/*
 * Configure stores the model, clears the expired flag, sets the icon and shows the timer label
 * only if a timer was asked for and the model is ACTIVE. Update then calls UpdateTimer every
 * frame. UpdateTimer writes the time left and, once the model is no longer ACTIVE, latches expired
 * and raises OnTimerExpired. The event fires once until Configure is called again.
 */
using System;
using UnityEngine;

// Class: ModifierView
//
// Shows a modifier (its icon) and, when asked, the time it has left;
// OnTimerExpired fires when that time runs out.
//
public class ModifierView : MonoBehaviour
{
    [SerializeField]
    private UISprite iconSprite;
    [SerializeField]
    private UILabel timerLabel;

    public event Action OnTimerExpired;

    private ModifierViewModel model;
    private bool displayTimer;
    /// <summary>
    /// Set once the model stops being ACTIVE, so the event is not raised again every frame.
    /// </summary>
    private bool expired;

    public void Configure(ModifierViewModel model, bool displayTimer)
    {
        this.model = model;
        this.displayTimer = displayTimer;
        expired = false;

        if (iconSprite != null)
        {
            iconSprite.spriteName = model.Icon;
        }
        if (timerLabel != null)
        {
            timerLabel.gameObject.SetActive(displayTimer && model.ExpiryState == ModifierViewModel.ModifierTimerState.ACTIVE);
        }
        UpdateTimer();
    }

    private void Update()
    {
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        // With no model, an event already raised, or no expiry date, there is nothing to show or
        // raise.
        if (model == null || expired || !model.ExpiryDate.HasValue)
        {
            return;
        }
        TimeSpan left = model.TimeSpanToExpire;
        if (displayTimer && timerLabel != null)
        {
            // Hours come from TotalHours, so they can pass 24: 26 h 5 min 3 s shows as 26:05:03.
            timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
        if (model.ExpiryState != ModifierViewModel.ModifierTimerState.ACTIVE)
        {
            expired = true;
            if (OnTimerExpired != null)
            {
                OnTimerExpired();
            }
        }
    }
}
