/*
 * Owns the game's UI screens as children of this singleton. Each name maps to one UIScreen
 * instance, which is found among the children or created from Resources or a component type on
 * first request. Pushed screens form a stack whose top is the current screen, and overlays live in
 * a separate list drawn above it. Push, pop, show and hide call the screen's OnPush, OnLeave,
 * OnPop and OnReturn hooks, with its pushed and transitioning flags set around them. A counter of
 * DisableInput calls gates input, and a static payload carries data from one screen to another
 * across scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Class: ScreenManager
//
// Keeps the game's screens: one instance per screen name, made on first use
// (a child of the manager with that name, else the prefab of that name in
// Resources, else the prefab of the screen's class, else a new GameObject
// with the screen component), a stack of
// pushed screens, and the overlays shown above them.
//
public class ScreenManager : Singleton<ScreenManager>
{
    public const string LoadingScreenOverlayKey = "LoadingScreen";

    public event Action ScreenPushed;

    private readonly List<UIScreen> screenStack = new List<UIScreen>();
    private readonly List<UIScreen> overlays = new List<UIScreen>();
    private readonly Dictionary<string, UIScreen> screenInstances = new Dictionary<string, UIScreen>();

    /// <summary>
    /// Counts nested DisableInput calls. Input is enabled only at zero, so each disable needs one
    /// matching enable; extra enables stop at zero instead of going negative.
    /// </summary>
    private int inputDisableCount;
    // The payload outlives the scene's manager: a screen of the next scene reads what one of the last set.
    private static object screenModelPayload;

    /// <summary>
    /// Clears the payload as well, because the singleton reset alone leaves this class's own static
    /// field untouched.
    /// </summary>
    public static new void ResetStaticVariables()
    {
        SingletonResetStaticVariables();
        screenModelPayload = null;
    }

    #region Input

    public bool InputEnabled
    {
        get { return inputDisableCount == 0; }
    }

    public void EnableInput()
    {
        if (inputDisableCount > 0)
        {
            inputDisableCount--;
        }
    }

    public void DisableInput()
    {
        inputDisableCount++;
    }

    #endregion

    #region Payload

    public object GetScreenModelPayload()
    {
        return screenModelPayload;
    }

    public void SetScreenModelPayload(object payload)
    {
        screenModelPayload = payload;
    }

    #endregion

    #region Instances

    /// <summary>
    /// Looks up the given name, or else the class name. Only when no name was given does it also
    /// accept any registered or child screen assignable to T; creation comes last. Example:
    /// GetScreenInstance&lt;RedeemCodeScreen&gt;() tries the key "RedeemCodeScreen", then any
    /// RedeemCodeScreen instance, then loads or builds one.
    /// </summary>
    public T GetScreenInstance<T>(string screenName = null, bool create = true) where T : UIScreen
    {
        string key = screenName ?? typeof(T).Name;
        UIScreen screen = FindInstance(key);
        if (screen == null && screenName == null)
        {
            screen = FindInstanceOfType(typeof(T));
        }
        if (screen == null && create)
        {
            screen = CreateInstance(key, typeof(T));
        }
        // With an explicit name, the screen found may not be a T, and the cast then gives null.
        return screen as T;
    }

    public UIScreen GetOrCreateUnstackedScreen(string screenName)
    {
        // With no type known, creation relies on a prefab of that name or on a UIScreen type of
        // that full name in UIScreen's assembly.
        return FindInstance(screenName) ?? CreateInstance(screenName, null);
    }

    public T GetOrCreateUnstackedScreen<T>(string screenName = null) where T : UIScreen
    {
        return GetScreenInstance<T>(screenName, true);
    }

    public List<T> FindScreenInstancesOfType<T>() where T : UIScreen
    {
        List<T> found = new List<T>();
        foreach (UIScreen screen in screenInstances.Values)
        {
            T typed = screen as T;
            if (typed != null && !found.Contains(typed))
            {
                found.Add(typed);
            }
        }
        foreach (T screen in GetComponentsInChildren<T>(true))
        {
            if (!found.Contains(screen))
            {
                found.Add(screen);
            }
        }
        return found;
    }

    private UIScreen FindInstance(string screenName)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return null;
        }
        UIScreen screen;
        // An entry whose screen was destroyed compares equal to null through Unity's overload and
        // is removed before the child search.
        if (screenInstances.TryGetValue(screenName, out screen))
        {
            if (screen != null)
            {
                return screen;
            }
            screenInstances.Remove(screenName);
        }
        // Inactive children are included. A matching child is registered under the name, so the
        // next lookup hits the dictionary.
        foreach (UIScreen child in GetComponentsInChildren<UIScreen>(true))
        {
            if (child.gameObject.name == screenName)
            {
                Register(screenName, child);
                return child;
            }
        }
        return null;
    }

    private UIScreen FindInstanceOfType(Type type)
    {
        foreach (KeyValuePair<string, UIScreen> pair in screenInstances)
        {
            if (pair.Value != null && type.IsInstanceOfType(pair.Value))
            {
                return pair.Value;
            }
        }
        foreach (UIScreen child in GetComponentsInChildren<UIScreen>(true))
        {
            if (type.IsInstanceOfType(child))
            {
                // Registered under the GameObject's name, which can differ from the type's name.
                Register(child.gameObject.name, child);
                return child;
            }
        }
        return null;
    }

    private UIScreen CreateInstance(string screenName, Type type)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return null;
        }

        UIScreen screen = null;
        GameObject prefab = Resources.Load<GameObject>(screenName);
        // A prefab without a UIScreen component counts as missing, so the prefab named after the
        // class is tried next.
        if ((prefab == null || prefab.GetComponent<UIScreen>() == null) && type != null)
        {
            prefab = Resources.Load<GameObject>(type.Name);
        }
        if (prefab != null && prefab.GetComponent<UIScreen>() != null)
        {
            // A screen wakes when it is first shown, not when it is made.
            bool active = prefab.activeSelf;
            // The template is deactivated while it is cloned, so the clone starts inactive and its
            // Awake does not run here. The template's own active flag is restored afterwards.
            prefab.SetActive(false);
            GameObject go = Instantiate(prefab, transform);
            prefab.SetActive(active);
            // The clone is renamed to the requested key so that later name lookups and
            // PopScreen(string) find it.
            go.name = screenName;
            screen = go.GetComponent<UIScreen>();
        }
        else
        {
            if (type == null)
            {
                type = typeof(UIScreen).Assembly.GetType(screenName);
            }
            if (type == null || !typeof(UIScreen).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogWarning("[ScreenManager] No screen named " + screenName);
                return null;
            }
            GameObject go = new GameObject(screenName);
            go.transform.SetParent(transform, false);
            screen = (UIScreen)go.AddComponent(type);
        }

        // A mismatch is only logged: the screen is still registered and returned, and
        // GetScreenInstance's cast then gives null.
        if (type != null && !type.IsInstanceOfType(screen))
        {
            Debug.LogWarning("[ScreenManager] Screen " + screenName + " is not a " + type.Name);
        }

        Register(screenName, screen);
        screen.EnsureInitialized();
        // Screens that are not yet pushed stay inactive until Push or ShowOverlay activates them.
        if (!screen.IsPushed)
        {
            screen.gameObject.SetActive(false);
        }
        return screen;
    }

    private void Register(string screenName, UIScreen screen)
    {
        screenInstances[screenName] = screen;
        screen.EnsureInitialized();
    }

    /// <summary>
    /// Removes every key that points at the screen, because one instance can be registered under
    /// several names. The keys are collected first because the dictionary cannot change while it is
    /// enumerated.
    /// </summary>
    internal void ForgetScreen(UIScreen screen)
    {
        screenStack.Remove(screen);
        overlays.Remove(screen);
        List<string> keys = new List<string>();
        foreach (KeyValuePair<string, UIScreen> pair in screenInstances)
        {
            if (pair.Value == screen)
            {
                keys.Add(pair.Key);
            }
        }
        foreach (string key in keys)
        {
            screenInstances.Remove(key);
        }
    }

    #endregion

    #region Stack

    public List<UIScreen> GetScreenStack()
    {
        // Destroyed screens are pruned on every read. The returned list is the live stack itself,
        // not a copy.
        screenStack.RemoveAll(screen => screen == null);
        return screenStack;
    }

    public UIScreen GetTopScreen()
    {
        List<UIScreen> stack = GetScreenStack();
        return stack.Count > 0 ? stack[stack.Count - 1] : null;
    }

    public UIScreen GetCurrentScreen()
    {
        return GetTopScreen();
    }

    public UIScreen GetScreenBelow(UIScreen screen)
    {
        int index = GetScreenStack().IndexOf(screen);
        // GetScreenStack has already pruned screenStack, so the index is valid for it.
        return index > 0 ? screenStack[index - 1] : null;
    }

    public bool StackContains<T>() where T : UIScreen
    {
        return GetScreenStack().Exists(screen => screen is T);
    }

    public bool IsAnyScreenTransitioning()
    {
        foreach (UIScreen screen in GetScreenStack())
        {
            if (screen.IsTransitioning)
            {
                return true;
            }
        }
        foreach (UIScreen screen in overlays)
        {
            if (screen != null && screen.IsTransitioning)
            {
                return true;
            }
        }
        return false;
    }

    public T PushScreen<T>(string screenName = null) where T : UIScreen
    {
        T screen = GetScreenInstance<T>(screenName, true);
        if (screen == null)
        {
            return null;
        }
        Push(screen);
        return screen;
    }

    public UIScreen PushScreen(string screenName, object payload = null)
    {
        UIScreen screen = GetOrCreateUnstackedScreen(screenName);
        if (screen == null)
        {
            return null;
        }
        if (payload != null)
        {
            // A null payload leaves the previous payload in place.
            screenModelPayload = payload;
        }
        Push(screen);
        return screen;
    }

    private void Push(UIScreen screen)
    {
        List<UIScreen> stack = GetScreenStack();
        // Pushing a screen that is already on the stack pops everything above it instead of adding
        // it twice, and ScreenPushed is not raised.
        if (stack.Contains(screen))
        {
            PopAllScreensAbove(screen);
            return;
        }

        stack.Add(screen);
        screen.transform.SetAsLastSibling();
        screen.SetPushed(true);
        screen.SetTransitioning(true);
        // The object is activated before OnPush, so its Awake and OnEnable run before the hook.
        screen.gameObject.SetActive(true);
        screen.OnPush();
        screen.SetTransitioning(false);

        if (ScreenPushed != null)
        {
            ScreenPushed();
        }
    }

    public UIScreen PopScreen()
    {
        UIScreen top = GetTopScreen();
        if (top != null)
        {
            Pop(top);
        }
        return top;
    }

    public T PopScreen<T>() where T : UIScreen
    {
        List<UIScreen> stack = GetScreenStack();
        // Searches from the top, so the topmost T is popped even when screens above it stay.
        for (int i = stack.Count - 1; i >= 0; i--)
        {
            T screen = stack[i] as T;
            if (screen != null)
            {
                Pop(screen);
                return screen;
            }
        }
        return null;
    }

    public UIScreen PopScreen(string screenName)
    {
        List<UIScreen> stack = GetScreenStack();
        for (int i = stack.Count - 1; i >= 0; i--)
        {
            UIScreen screen = stack[i];
            if (screen.gameObject.name == screenName)
            {
                Pop(screen);
                return screen;
            }
        }
        return null;
    }

    public void PopAllScreens(bool immediate = false)
    {
        while (GetScreenStack().Count > 0)
        {
            Pop(screenStack[screenStack.Count - 1]);
        }
    }

    public void PopAllScreensAbove(UIScreen screen, bool inclusive = false)
    {
        List<UIScreen> stack = GetScreenStack();
        if (!stack.Contains(screen))
        {
            return;
        }
        // Pops from the top until the target is on top. The Contains test ends the loop if a
        // popped screen's hooks removed the target.
        while (stack.Count > 0 && stack[stack.Count - 1] != screen && stack.Contains(screen))
        {
            Pop(stack[stack.Count - 1]);
        }
        if (inclusive && stack.Count > 0)
        {
            Pop(screen);
        }
    }

    public void PopAllScreensAbove<T>() where T : UIScreen
    {
        List<UIScreen> stack = GetScreenStack();
        for (int i = stack.Count - 1; i >= 0; i--)
        {
            if (stack[i] is T)
            {
                PopAllScreensAbove(stack[i]);
                return;
            }
        }
    }

    private void Pop(UIScreen screen)
    {
        List<UIScreen> stack = GetScreenStack();
        int index = stack.IndexOf(screen);
        if (index < 0)
        {
            return;
        }
        // Popping the top calls OnLeave with the screen below and then OnReturn on that screen.
        // Popping from the middle calls OnLeave with the current top and gives no OnReturn.
        // Example: with [A, B, C], popping C calls OnLeave(B) and then B.OnReturn(C); popping B
        // calls OnLeave(C) only.
        bool wasTop = index == stack.Count - 1;
        UIScreen below = index > 0 ? stack[index - 1] : null;

        screen.SetTransitioning(true);
        screen.OnLeave(wasTop ? below : GetTopScreen());
        stack.Remove(screen);
        screen.SetPushed(false);
        screen.OnPop();
        screen.SetTransitioning(false);

        if (wasTop && below != null)
        {
            below.SetTransitioning(true);
            below.OnReturn(screen);
            below.SetTransitioning(false);
        }
    }

    #endregion

    #region Overlays

    public T ShowScreenOverlay<T>(string screenName = null) where T : UIScreen
    {
        T screen = GetScreenInstance<T>(screenName, true);
        if (screen != null)
        {
            ShowOverlay(screen);
        }
        return screen;
    }

    // Shows the screen above everything else, whatever the stack holds.
    public T ShowScreenOverride<T>(string screenName = null) where T : UIScreen
    {
        return ShowScreenOverlay<T>(screenName);
    }

    public UIScreen ShowScreenOverlay(string screenName)
    {
        UIScreen screen = GetOrCreateUnstackedScreen(screenName);
        if (screen != null)
        {
            ShowOverlay(screen);
        }
        return screen;
    }

    private void ShowOverlay(UIScreen screen)
    {
        // Overlays go into their own list, never the stack, so GetTopScreen and popping ignore
        // them. Showing an overlay that is already shown does nothing.
        if (overlays.Contains(screen))
        {
            return;
        }
        overlays.Add(screen);
        screen.transform.SetAsLastSibling();
        screen.SetOverlay(true);
        screen.SetPushed(true);
        screen.SetTransitioning(true);
        screen.gameObject.SetActive(true);
        screen.OnPush();
        screen.SetTransitioning(false);
    }

    public T GetScreenOverlay<T>(string screenName = null) where T : UIScreen
    {
        overlays.RemoveAll(screen => screen == null);
        foreach (UIScreen screen in overlays)
        {
            T typed = screen as T;
            if (typed != null && (screenName == null || screen.gameObject.name == screenName))
            {
                return typed;
            }
        }
        return null;
    }

    public UIScreen GetScreenOverlay(string screenName)
    {
        overlays.RemoveAll(screen => screen == null);
        return overlays.Find(screen => screen.gameObject.name == screenName);
    }

    public void HideScreenOverlay<T>(string screenName = null) where T : UIScreen
    {
        T screen = GetScreenOverlay<T>(screenName);
        if (screen != null)
        {
            HideScreenOverlay(screen);
        }
    }

    public void HideScreenOverlay(UIScreen screen)
    {
        // Only screens in the overlay list are hidden, and OnPop runs before the overlay flag is
        // cleared.
        if (!overlays.Remove(screen))
        {
            return;
        }
        screen.SetTransitioning(true);
        screen.SetPushed(false);
        screen.OnPop();
        screen.SetOverlay(false);
        screen.SetTransitioning(false);
    }

    #endregion

    #region Destroying

    public void DestroyScreen(UIScreen screen)
    {
        if (screen == null)
        {
            return;
        }
        ForgetScreen(screen);
        Destroy(screen.gameObject);
    }

    public void DestroyAllScreens(bool includeOverlays)
    {
        // Registered screens and unregistered children are gathered into a copy first, because
        // DestroyScreen changes screenInstances.
        List<UIScreen> toDestroy = new List<UIScreen>(screenInstances.Values);
        foreach (UIScreen screen in GetComponentsInChildren<UIScreen>(true))
        {
            if (!toDestroy.Contains(screen))
            {
                toDestroy.Add(screen);
            }
        }
        foreach (UIScreen screen in toDestroy)
        {
            // Without includeOverlays, screens shown as overlays are kept.
            if (screen != null && (includeOverlays || !overlays.Contains(screen)))
            {
                DestroyScreen(screen);
            }
        }
    }

    public void UnloadUnusedScreenInstances(bool includeHidden)
    {
        foreach (UIScreen screen in new List<UIScreen>(screenInstances.Values))
        {
            // Screens flagged as pushed are kept. With includeHidden false, only inactive screens
            // are destroyed.
            if (screen != null && !screen.IsPushed && (includeHidden || !screen.gameObject.activeSelf))
            {
                DestroyScreen(screen);
            }
        }
    }

    public void DestroyOverride()
    {
        DestroyAllScreens(true);
        // Only the singleton statics are reset here, so the screen payload survives this manager.
        SingletonResetStaticVariables();
        Destroy(gameObject);
    }

    #endregion
}
