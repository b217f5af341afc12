using UnityEngine;
using System.Collections;


// Class: BlackcombScreen
//
// A UI page in the game.  
//
public class BlackcombScreen : UIScreen
{
    private bool didDisableInput = false;


    void Awake()
    {
        state = State.Popped;
    }

    /// <summary>
    /// called when the screen is pushed up onto the stack
    /// </summary>
    public override void OnPush()
    {
        EnableInput();
        base.OnPush();
        DisableInput();
        state = State.Pushed;

        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.SCREEN_PUSH, name);
        }
    }

    /// <summary>
    /// called when the screen is popped off the stack
    /// </summary>
    public override void OnPop()
    {
        EnableInput();
        base.OnPop();
        state = State.Popped;

        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.SCREEN_POP, name);
        }
    }

    // OnInitialized
    //
    // Event which occurs after the Screen has loaded
    // and is being stored in the ScreenManager.  
    //
    protected void OnInitialized()
    {
        state = State.Initialized;

        if ( ServiceLocator.IsRegistered<BlackcombTutorialManager>() )
        {
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.SCREEN_INITIALIZE, name);
        }
    }

    // OnLeave
    //
    // Just before a screen is popped off the stack, causing the
    // screen it is being destroyed.
    // 
    // toScreen - the screen that will be shown after the pop
    //
    public override void OnLeave(UIScreen toScreen)
    {
        EnableInput();
        base.OnLeave(toScreen);

        state = State.Popped;
    }

    // OnReturn
    //
    // Just before a screen is shown after a screen on top of it
    // (by placing it on the stack) has been popped off the stack.
    // toScreen - the screen that will be shown.
    //
    public override void OnReturn(UIScreen fromScreen)
    {
        DisableInput();
        base.OnReturn(fromScreen);

        state = State.Pushed;
    }

    // OnDestroy
    //
    // Event for when the object is destroyed.   This is
    // useful for cleaning up any events that we might
    // have registered to and we should unregister.
    //
    protected override void OnDestroy ()
    {
		base.OnDestroy ();
        EnableInput();
	}	

    public virtual void CleanUpScreen()
    {

    }
    
    
    // EnableInput
    //
    // Called when a screen is either removed
    // from the stack or when a screen is put
    // near the bottom of the stack.
    //
    private void EnableInput()
    {
        if (didDisableInput)
        {
            ScreenManager.Instance.EnableInput();
            EasyTouch.SetEnabled(true);
            didDisableInput = false;

            if (enableInputCoroutine != null)
            {
                StopCoroutine(enableInputCoroutine);
            }
        }
    }

    private Coroutine enableInputCoroutine;
    // DisableInput
    //
    // Called by OnPush when a screen is pushed on top of the
    // stack. This makes the previously top screen's input
    // "disabled"
    //
    private void DisableInput()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (didDisableInput)
        {
            return;
        }

        didDisableInput = true;
        ScreenManager.Instance.DisableInput();
        EasyTouch.SetEnabled(false);
        
        enableInputCoroutine = StartCoroutine(EnableInputCoroutine());
    }

    private System.Collections.IEnumerator EnableInputCoroutine()
    {
        for (int i = 0; i < 5; i++)
        {
            yield return null;
        }

        ScreenManager.Instance.EnableInput();
        EasyTouch.SetEnabled(true);
        didDisableInput = false;
    }

    // SetGameObjectActive
    //
    // Convienience method to help with setting a GameObject's active
    // state.  If the state is not the current state and the GameObject
    // exists, it will set the state.
	// 
	// go - a reference to the GameObject to change
    // state - the state to set.
	// 
    protected void SetGameObjectActive(GameObject go, bool state)
    {
        if (go)
        {
            go.SetActive(state);
        }
    }

    // SetGameObjectActive
    //
    // A simple version of this function that just takes a
    // component and if the component is not null, calls SetGameObjectActive
    // with the components GameObject.
	// 
    // comp - the Component to activate or deactivate
	// state - the state
	// 
    protected void SetGameObjectActive(Component comp, bool state)
    {
        if (comp)
        {
            comp.gameObject.SetActive(state);
        }
    }

    // CheckBackButtonPress
    //
    // Checks to see if we got a back button press on a device without calling Input.Touch more than once.
    // 
	// returns If androidBackButtonCanBeConsumed is false, always returns false. Else, if the given screen is transitioning or "up" in some way,
    // returns false. Else, if we see that the back button has been pressed on a device, returns true. If we didn't find a back button press,
    // returns false.
    // 
    //   true - if we got a back button press when the android back button can be consumed. false otherwise.
    // 
    protected bool CheckBackButtonPress()
    {
        if (IsTransitioning || !enabled)
        {
            return false;
        }

        // Loading screens are layered over normal screens so handling back button isn't intuitive.
        if (CheckLoadingScreenOverlay())
        {
            return false;
        }

        return (IsOnTop && Input.GetKeyDown(KeyCode.Escape) && !BlackcombServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton() && ScreenManager.Instance.InputEnabled);
    }

    protected bool CheckLoadingScreenOverlay()
    {
        UIScreen loadingScreen = ScreenManager.Instance.GetScreenOverlay<LoadingScreen>();
        return loadingScreen != null ? loadingScreen.IsPushed : false;
    }

}
