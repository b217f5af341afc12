/*
 * Screen that stores one close callback, set by Fill or SetCloseAction, and runs it once when the
 * close button pops the screen. GetOpenAction ignores its key and returns a delegate that pushes
 * this screen type.
 */
using UnityEngine;


public class LOLUnlockScreen : BlackcombScreen, IPopUpManager
{
    private System.Action onCloseScreen;

    public override void OnPush()
    {
        base.OnPush();
    }

    public LOLUnlockScreen Fill(System.Action callback)
    {
        onCloseScreen = callback;

        return this;
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
    }

    public void SetCloseAction(System.Action action)
    {
        onCloseScreen = action;
    }
    public System.Action GetOpenAction(string key)
    {
        return OpenScreen;
    }
    private void OpenScreen()
    {
        ScreenManager.Instance.PushScreen<LOLUnlockScreen>();
    }

    /// <summary>
    /// Pops first, then runs the callback and clears it, so a later close does not run it again.
    /// </summary>
    [TalviNia.Tags.RagTagButton("Close_Btn")]
    public void OnCloseButtonClick()
    {
        ScreenManager.Instance.PopScreen<LOLUnlockScreen>();

        if (onCloseScreen != null)
        {
            onCloseScreen();
            onCloseScreen = null;
        }
    }
}
