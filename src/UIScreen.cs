/*
 * Tracks a screen's lifecycle state along with the pushed, transitioning and overlay flags, which
 * the ScreenManager sets through the internal setters. Initialize binds rag tags once. OnPush and
 * OnPop set the state and show or hide the object, and OnReturn shows it again. PopMe asks the
 * manager to hide an overlay or to pop the screens above this one, and OnDestroy makes the manager
 * forget the screen. Panel depths are read as the minimum and maximum over all child panels, and
 * setting the base depth moves every panel by the same amount.
 */
using UnityEngine;
using TalviNia.Tags;

// Class: UIScreen
//
// A page of the UI, kept and stacked by the ScreenManager. The manager calls
// Initialize once after making the screen, OnPush when it goes on the stack (or
// is shown as an overlay), OnLeave / OnPop when it comes off, and OnReturn when
// the screen above it comes off.
//
public class UIScreen : MonoBehaviour
{
    public enum State
    {
        Popped,
        Initialized,
        Pushed,
    }

    /// <summary>
    /// Only Initialize, OnPush and OnPop change this, separately from IsPushed, which the manager
    /// sets.
    /// </summary>
    public State state = State.Popped;

    /// <summary>
    /// ragTagsBound keeps BindAll from running twice. initialized guards EnsureInitialized.
    /// </summary>
    private bool ragTagsBound;
    private bool initialized;

    public static void ResetStaticVariables()
    {
    }

    public bool IsPushed { get; private set; }

    private UIScreenTransitioner transitioner;

    public UIScreenTransitioner Transitioner
    {
        get
        {
            if (transitioner == null)
            {
                // Created on first access. A screen whose transitioner was never asked for gets no
                // pop-complete callback from SetTransitioning.
                transitioner = new UIScreenTransitioner();
            }
            return transitioner;
        }
    }

    public bool IsTransitioning { get; private set; }

    public bool IsOverlay { get; private set; }

    public bool IsOnTop
    {
        get { return Singleton<ScreenManager>.Exists && ScreenManager.Instance.GetTopScreen() == this; }
    }

    public int BasePanelDepth
    {
        get
        {
            // Includes inactive children. Returns 0 when there are no panels and otherwise the
            // lowest depth.
            UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
            if (panels.Length == 0)
            {
                return 0;
            }
            int depth = int.MaxValue;
            foreach (UIPanel panel in panels)
            {
                depth = Mathf.Min(depth, panel.depth);
            }
            return depth;
        }
        set
        {
            // Every panel moves by the same offset, so their order is kept. For example, panels at
            // 3 and 7 with value 10 give offset 7 and depths 10 and 14.
            int offset = value - BasePanelDepth;
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
            {
                panel.depth += offset;
            }
        }
    }

    public int MaxPanelDepth
    {
        get
        {
            // Starts at 0, so a screen with no panels, or with only negative depths, reports 0.
            int depth = 0;
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
            {
                depth = Mathf.Max(depth, panel.depth);
            }
            return depth;
        }
    }

    // Binds the screen's [RagTag] fields and [RagTagButton] methods (and those of
    // the components below it) to its tagged children. Done once.
    protected void BindRagTags()
    {
        if (ragTagsBound)
        {
            return;
        }
        ragTagsBound = true;
        RagTagCollection.BindAll(gameObject);
    }

    public virtual void Initialize()
    {
        // An override that skips base leaves the state and the rag tag bindings unset.
        // EnsureInitialized still sets the flag itself after calling it.
        initialized = true;
        state = State.Initialized;
        BindRagTags();
    }

    public virtual void OnPush()
    {
        state = State.Pushed;
        gameObject.SetActive(true);
    }

    public virtual void OnPop()
    {
        state = State.Popped;
        gameObject.SetActive(false);
    }

    public virtual void OnLeave(UIScreen toScreen)
    {
    }

    public virtual void OnReturn(UIScreen fromScreen)
    {
        gameObject.SetActive(true);
    }

    public void PopMe()
    {
        // Does nothing unless the manager has marked the screen pushed.
        if (!IsPushed)
        {
            return;
        }
        // An overlay is hidden on its own. A stacked screen is removed by popping the screens
        // above it.
        if (IsOverlay)
        {
            ScreenManager.Instance.HideScreenOverlay(this);
        }
        else
        {
            ScreenManager.Instance.PopAllScreensAbove(this, true);
        }
    }

    protected virtual void OnDestroy()
    {
        if (Singleton<ScreenManager>.Exists)
        {
            ScreenManager.Instance.ForgetScreen(this);
        }
    }

    internal void SetPushed(bool pushed)
    {
        IsPushed = pushed;
    }

    internal void SetTransitioning(bool transitioning)
    {
        // Fires PopTransitionComplete only on the change from transitioning to not transitioning
        // while the screen is not pushed, which is the end of a pop transition. Setting false a
        // second time fires nothing.
        bool popEnded = IsTransitioning && !transitioning && !IsPushed;
        IsTransitioning = transitioning;
        if (popEnded && transitioner != null)
        {
            EventDelegate.Execute(transitioner.PopTransitionComplete);
        }
    }

    internal void SetOverlay(bool overlay)
    {
        IsOverlay = overlay;
    }

    internal void EnsureInitialized()
    {
        if (!initialized)
        {
            Initialize();
            // Set again here because Initialize is virtual. This keeps an override that doesn't
            // call base from being initialized twice.
            initialized = true;
        }
    }
}
