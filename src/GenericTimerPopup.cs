/*
 * Fills a one-button popup that has no close button and whose back button presses the button. It
 * can also start a countdown that shows the whole seconds left and then presses the button through
 * OnButtonClick.
 */
using System;
using System.Collections;
using UnityEngine;

// Class: GenericTimerPopup
//
// A one-button popup that, when asked, presses its button by itself once its
// countdown is over (e.g. to restart the game after an error).
//
public class GenericTimerPopup : PopupScreen
{
    [SerializeField]
    private UILabel timerLabel;
    [SerializeField]
    private float countdownSeconds = 5f;

    private Coroutine countdown;

    public GenericTimerPopup FillTemp(string titleText, string descriptionText, bool pressWhenTimeIsUp, string buttonText, Action callback)
    {
        SetTexts(titleText, descriptionText, buttonText);
        SetCloseButton(false);
        buttonCallback = callback;
        closeCallback = null;
        backButtonTriggersButton = true;

        // Stops an earlier fill's countdown so it cannot press this fill's button.
        if (countdown != null)
        {
            StopCoroutine(countdown);
            countdown = null;
        }
        if (timerLabel != null)
        {
            timerLabel.gameObject.SetActive(pressWhenTimeIsUp);
        }
        // Unity cannot start a coroutine on an inactive object, so an inactive popup gets no
        // countdown.
        if (pressWhenTimeIsUp && gameObject.activeInHierarchy)
        {
            countdown = StartCoroutine(CountDown());
        }
        return this;
    }

    private IEnumerator CountDown()
    {
        // With 2.5 seconds it shows 3, then 2, then 1 for half a second before pressing.
        for (float left = countdownSeconds; left > 0f; left -= 1f)
        {
            if (timerLabel != null)
            {
                timerLabel.text = Mathf.CeilToInt(left).ToString();
            }
            yield return new WaitForSeconds(Mathf.Min(1f, left));
        }
        countdown = null;
        OnButtonClick();
    }
}
