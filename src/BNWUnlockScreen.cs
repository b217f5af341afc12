/*
 * Holds a one-shot close callback. Fill or SetCloseAction stores it, and the close button pops
 * this screen, then runs and clears the callback so it fires once. GetOpenAction ignores its key
 * and returns an action that pushes this screen.
 */
using UnityEngine;
using System;
using TalviNia.Tags;

public class BNWUnlockScreen : BlackcombScreen, IPopUpManager {

    private Action onCloseScreen;

    public override void OnPush()
    {
        base.OnPush();
    }

    void Update()
    {
    }

    public BNWUnlockScreen Fill( Action callback)
    {
        onCloseScreen = callback;
        return this;
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
    }

    public void SetCloseAction(Action action)
    {
        onCloseScreen = action;
    }

    public Action GetOpenAction(string key)
    {
        return OpenScreen;
    }

    private void OpenScreen()
    {
        ScreenManager.Instance.PushScreen<BNWUnlockScreen>();
    }

    [RagTagButton("Close_Btn")]
    public void OnCloseButtonClick()
    {
        ScreenManager.Instance.PopScreen<BNWUnlockScreen>();
        if (onCloseScreen != null)
        {
            onCloseScreen();
            onCloseScreen = null;
        }
    }
}
