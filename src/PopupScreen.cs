/*
 * Subclasses fill the labels through SetTexts, which leaves a label as it is when its text is
 * null, and they set buttonCallback, closeCallback and backButtonTriggersButton. Both click
 * handlers clear both callbacks before they pop, so at most one of them ever runs.
 */
using System;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

// Class: PopupScreen
//
// A popup with a title, a message and buttons. Pressing a button pops the
// popup, then calls the action given for that button. The back key presses
// the main button when asked to, else closes the popup.
//
public class PopupScreen : BlackcombScreen
{
    public static class PopupLevel
    {
        public const int INFO = 0;
    }

    [RagTag("TitleLabel")]
    protected UILabel titleLabel;
    [RagTag("DescLabel")]
    protected UILabel descriptionLabel;
    [RagTag("ButtonLabel")]
    protected UILabel buttonLabel;
    [RagTag("Close_Btn")]
    protected GameObject closeButton;

    protected Action buttonCallback;
    protected Action closeCallback;
    protected bool backButtonTriggersButton;

    public int Level { get; protected set; }

    protected virtual void Update()
    {
        if (CheckBackButtonPress())
        {
            if (backButtonTriggersButton)
                OnButtonClick();
            else
                OnCloseClick();
        }
    }

    protected static string Localize(string key)
    {
        // Null or empty keys come back unchanged instead of being looked up.
        return string.IsNullOrEmpty(key) ? key : LocManager.Instance.GetLocString(key);
    }

    protected static string WithErrorCode(string text, string errorCode)
    {
        if (string.IsNullOrEmpty(errorCode))
        {
            return text;
        }
        // With text "Failed" and code "E12" this gives "Failed\n(E12)"; empty text gives just
        // "E12", and an empty code leaves the text as it is.
        return string.IsNullOrEmpty(text) ? errorCode : text + "\n(" + errorCode + ")";
    }

    protected void SetTexts(string title, string description, string button)
    {
        SetLabel(titleLabel, title);
        SetLabel(descriptionLabel, description);
        SetLabel(buttonLabel, button);
    }

    protected static void SetLabel(UILabel label, string text)
    {
        if (label != null && text != null)
        {
            label.text = text;
        }
    }

    protected void SetCloseButton(bool show)
    {
        if (closeButton != null)
        {
            closeButton.SetActive(show);
        }
    }

    protected void Close()
    {
        // Only pops when the screen is on the stack, so closing twice does nothing the second
        // time.
        if (IsPushed)
        {
            PopMe();
        }
    }

    [RagTagButton("Button")]
    public virtual void OnButtonClick()
    {
        Action callback = buttonCallback;
        // Both callbacks are cleared before Close and the call, so a repeated click or back press
        // during or after the pop finds nothing to run.
        buttonCallback = null;
        closeCallback = null;
        Close();
        if (callback != null)
            callback();
    }

    [RagTagButton("Close_Btn")]
    public virtual void OnCloseClick()
    {
        Action callback = closeCallback;
        buttonCallback = null;
        closeCallback = null;
        Close();
        if (callback != null)
            callback();
    }
}
