using System;

// Class: GenericPopupFour
//
// A popup with a picture, one button whose label is given, and a close button.
//
public class GenericPopupFour : PopupScreen
{
    public GenericPopupFour Fill(string titleLoc, string descriptionLoc, bool showCloseButton, string buttonLoc, Action callback = null)
    {
        return FillTemp(Localize(titleLoc), Localize(descriptionLoc), showCloseButton, Localize(buttonLoc), callback);
    }

    public GenericPopupFour FillTemp(string titleText, string descriptionText, bool showCloseButton, string buttonText, Action callback = null)
    {
        SetTexts(titleText, descriptionText, buttonText);
        SetCloseButton(showCloseButton);
        buttonCallback = callback;
        closeCallback = null;
        backButtonTriggersButton = true;
        return this;
    }
}
