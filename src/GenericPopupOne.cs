/*
 * Fills the one-button popup from keys, plain texts or an error code. Every route ends in
 * FillTemp, which sets the texts, close button and back-button behaviour and returns the popup for
 * chaining.
 */
using System;

// Class: GenericPopupOne
//
// A popup with one button.
//
public class GenericPopupOne : PopupScreen
{
    public GenericPopupOne Fill(string titleLoc, string descriptionLoc, Action callback = null, bool backButtonTriggersButton = false, bool showCloseButton = false)
    {
        // The button text is null on this route.
        return FillTemp(Localize(descriptionLoc), null, callback, backButtonTriggersButton, showCloseButton, Localize(titleLoc));
    }

    public GenericPopupOne FillTemp(string descriptionText, string buttonText, Action callback = null, bool backButtonTriggersButton = false, bool showCloseButton = false, string titleText = null)
    {
        SetTexts(titleText, descriptionText, buttonText);
        SetCloseButton(showCloseButton);
        buttonCallback = callback;
        closeCallback = null;
        this.backButtonTriggersButton = backButtonTriggersButton;
        return this;
    }

    public GenericPopupOne FillWithErrorCode(string errorCode, string Title = null, string ButtonText = null, Action CallBack = null, bool backButtonTriggersButton = false, bool showCloseButton = false)
    {
        // Only the code goes to WithErrorCode here, with no description.
        return FillTemp(WithErrorCode(null, errorCode), Localize(ButtonText), CallBack, backButtonTriggersButton, showCloseButton, Localize(Title));
    }

    public GenericPopupOne FillWithErrorCode(string errorCode, DisplayedErrorScreens.DES errorScreen, string descriptionOverride = null, Action retryAction = null)
    {
        // Keys are the enum value's name plus a suffix, so a value X gives X_DESC, X_BUTTON and
        // X_TITLE; an override replaces only the description.
        string description = descriptionOverride ?? Localize(errorScreen + "_DESC");
        // The back button presses the button, which runs the retry action, and there is no close
        // button.
        return FillTemp(WithErrorCode(description, errorCode), Localize(errorScreen + "_BUTTON"), retryAction, true, false, Localize(errorScreen + "_TITLE"));
    }
}
