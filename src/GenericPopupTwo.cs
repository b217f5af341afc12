/*
 * Fills the two-button popup: the confirm text and callback go to the popup's main button, and the
 * cancel ones go to its cancel label and close callback, so the cancel button acts like the close
 * button.
 */
using System;
using TalviNia.Tags;
using UnityEngine;

// Class: GenericPopupTwo
//
// A popup with two buttons: cancel (the left one) and confirm (the main one).
//
public class GenericPopupTwo : PopupScreen
{
    /// <summary>
    /// Label of the cancel button, set from the cancel text.
    /// </summary>
    [RagTag("CancelLabel")]
    private UILabel cancelLabel;

    public GenericPopupTwo Fill(string titleLoc, string descriptionLoc, Action cancelCallback, string confirmLoc, Action confirmCallback)
    {
        return FillTemp(Localize(titleLoc), Localize(descriptionLoc), cancelCallback, Localize(confirmLoc), confirmCallback);
    }

    public GenericPopupTwo Fill(string titleLoc, string descriptionLoc, string cancelLoc, Action cancelCallback, string confirmLoc, Action confirmCallback)
    {
        return FillTemp(Localize(titleLoc), Localize(descriptionLoc), Localize(cancelLoc), cancelCallback, Localize(confirmLoc), confirmCallback);
    }

    public GenericPopupTwo FillTemp(string titleText, string descriptionText, Action cancelCallback, string confirmText, Action confirmCallback, int level = PopupLevel.INFO)
    {
        // Passes null as the cancel text, so SetLabel decides what the cancel label shows.
        return FillTemp(titleText, descriptionText, null, cancelCallback, confirmText, confirmCallback, level);
    }

    public GenericPopupTwo FillTemp(string titleText, string descriptionText, string cancelText, Action cancelCallback, string confirmText, Action confirmCallback, int level = PopupLevel.INFO)
    {
        SetTexts(titleText, descriptionText, confirmText);
        SetLabel(cancelLabel, cancelText);
        buttonCallback = confirmCallback;
        closeCallback = cancelCallback;
        // The back button never presses confirm here.
        backButtonTriggersButton = false;
        // Level defaults to PopupLevel.INFO in both FillTemp overloads.
        Level = level;
        return this;
    }

    [RagTagButton("Cancel_Btn")]
    public void OnCancelClick()
    {
        // Cancel takes the same path as the close button.
        OnCloseClick();
    }
}
