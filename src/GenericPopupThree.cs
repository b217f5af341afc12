/*
 * Fills the popup with a title, description, button label and an optional close button. Fill
 * localises keys, FillWithErrorCode localises them and then adds the code to the description, and
 * the Unlocalized variant adds the code to texts as given; all of them go through FillTemp.
 */
using System;

// Class: GenericPopupThree
//
// A popup with one button whose label is given, and a close button.
//
public class GenericPopupThree : PopupScreen
{
    public GenericPopupThree Fill(string titleLoc, string descriptionLoc, bool showCloseButton, string buttonLoc, Action callback = null, bool backButtonTriggersButton = false)
    {
        return FillTemp(Localize(titleLoc), Localize(descriptionLoc), showCloseButton, Localize(buttonLoc), callback, backButtonTriggersButton);
    }

    public GenericPopupThree FillTemp(string titleText, string descriptionText, bool showCloseButton, string buttonText, Action callback = null, bool backButtonTriggersButton = false)
    {
        SetTexts(titleText, descriptionText, buttonText);
        SetCloseButton(showCloseButton);
        buttonCallback = callback;
        // Clears any close callback left from an earlier fill.
        closeCallback = null;
        this.backButtonTriggersButton = backButtonTriggersButton;
        return this;
    }

    public GenericPopupThree FillWithErrorCode(string errorCode, string titleLoc, string descriptionLoc, bool showCloseButton, string buttonLoc, Action callback = null, bool backButtonTriggersButton = false)
    {
        // The code is added after localising, so it is never looked up as a key.
        return FillTemp(Localize(titleLoc), WithErrorCode(Localize(descriptionLoc), errorCode), showCloseButton, Localize(buttonLoc), callback, backButtonTriggersButton);
    }

    public GenericPopupThree FillWithErrorCode(string errorCode, string descriptionLoc, bool showCloseButton)
    {
        // Passes string.Empty as the title and button keys, with no callback and the back button
        // not tied to the button.
        return FillWithErrorCode(errorCode, string.Empty, descriptionLoc, showCloseButton, string.Empty);
    }

    public GenericPopupThree FillWithErrorCodeStringUnlocalized(string errorCode, string titleText, string descriptionText, bool showCloseButton, string buttonText, Action callback = null, bool backButtonTriggersButton = false)
    {
        return FillTemp(titleText, WithErrorCode(descriptionText, errorCode), showCloseButton, buttonText, callback, backButtonTriggersButton);
    }
}
