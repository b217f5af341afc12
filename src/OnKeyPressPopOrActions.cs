/*
 * Handles back-key navigation for the UIScreen on the same object. On the configured key, the
 * tutorial manager gets the first chance to consume the press. Otherwise onESC delegates run if
 * any are set. Failing that, the screen is popped when on top, or every screen above it is popped,
 * depending on stackBehaviour.
 */
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(UIScreen))]
public partial class OnKeyPressPopOrActions : MonoBehaviour {
	UIScreen screen;
    public KeyCode key = KeyCode.Escape;
	public bool ignoreIfInputHasFocus = true;
    public List<EventDelegate> onESC = new List<EventDelegate>();
    
    public bool IsEnabled { get; set; }

    private void OnEnable()
    {
        // Re-enabling the component always turns handling back on, so an external IsEnabled =
        // false lasts only until the next enable.
        IsEnabled = true;
    }

    void Start() {
		screen = GetComponent<UIScreen>();
		if (screen == null)
		{
			GARLETORDebug.LogError(name + ": no UIScreen attached");
			// Disabling the component stops Update, which would otherwise dereference the null
			// screen.
			enabled = false;
		}
	}

    void Update()
    {
        // Presses are ignored while the screen is animating or when handling has been switched off
        // through IsEnabled.
        if (!enabled || screen.IsTransitioning || !IsEnabled)
        {
            return;
        }
        if (Input.GetKeyDown(key)) {
            // When ignoreIfInputHasFocus is set, the key is left to a focused text input.
            if (!ignoreIfInputHasFocus || !UICamera.inputHasFocus) {
                if (!BlackcombServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton()) {
                    if (stackBehaviour == StackBehaviour.PushUnder) {
                        // In PushUnder mode, only the topmost screen reacts, so lower screens
                        // never handle the key.
                        if (screen.IsOnTop) {
                            if (onESC.Count > 0) {
                                EventDelegate.Execute(onESC);
                            } else {
                                ScreenManager.Instance.PopScreen();
                            }
                        }
                    } else {
                        if (screen.IsPushed) {
                            if (onESC.Count > 0) {
                                EventDelegate.Execute(onESC);
                            } else {
                                // In the other mode, the key acts whenever this screen is pushed
                                // and closes everything stacked above it.
                                ScreenManager.Instance.PopAllScreensAbove(screen, true);
                            }
                        }
                    }
                }
            }
        }
    }
}
