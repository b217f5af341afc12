/*
 * Moves the UI between screens through ScreenManager: each transition stores the payload there and
 * changes the screen stack. When asked, it also shows a TransitionScreen overlay, which a
 * coroutine hides one frame later. TransitionToScreenAndHideAll and
 * HideScreenAndRestoreScreenStack form a pair: the first deactivates the stacked screens instead
 * of popping them, and the second pops the pushed screen and reactivates them.
 * ActivateMainScreenMap keeps one registered MapController for the chosen world and initializes
 * the LocationManager for it.
 */
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using UnityEngine;

// Class: ScreenTransitioner
//
// Moves the UI from one main screen to another: hands the next screen its
// payload, clears the stack under it, and shows the transition overlay on the
// way when asked to.
//
public class ScreenTransitioner : Singleton<ScreenTransitioner>
{
    private SimWorldDefinition lastSelectedWorldDef;
    private SimLocationDefinition lastSelectedLocationDef;

    /// <summary>
    /// True from a shown TransitionScreen overlay until HideTransition hides it the next frame;
    /// stays false when no overlay could be shown.
    /// </summary>
    public bool transitionInProgress { get; private set; }

    public static new void ResetStaticVariables()
    {
        SingletonResetStaticVariables();
    }

    public void SetScreenModelPayload(ScreenModelPayload payload)
    {
        ScreenManager.Instance.SetScreenModelPayload(payload);
    }

    public ScreenModelPayload GetScreenModelPayload()
    {
        // The as cast yields null when the stored payload is not a ScreenModelPayload.
        return ScreenManager.Instance.GetScreenModelPayload() as ScreenModelPayload;
    }

    public void SetLastSelectedLocationDef(SimWorldDefinition worldDef, SimLocationDefinition locationDef = null)
    {
        lastSelectedWorldDef = worldDef;
        lastSelectedLocationDef = locationDef;
    }

    public T TransitionToMainScreen<T>(ScreenModelPayload payload = null, bool showTransition = false, bool forceDisplayDialog = false) where T : UIScreen
    {
        WorldScreenModelPayload worldPayload = payload as WorldScreenModelPayload;
        // forceDisplayDialog reaches only a WorldScreenModelPayload; for other payloads or null it
        // is ignored, and a payload already set true is not reset.
        if (worldPayload != null && forceDisplayDialog)
        {
            worldPayload.forceDisplayDialog = true;
        }

        // The payload is stored before the stack is popped and T is pushed, so it is already in
        // ScreenManager while T is pushed.
        SetScreenModelPayload(payload);

        if (showTransition)
        {
            ShowTransition();
        }

        ScreenManager.Instance.PopAllScreens();
        return ScreenManager.Instance.PushScreen<T>();
    }

    public InventoryScreen TransitionToMainScreen(InventoryScreenPayload payload, bool showTransition = false)
    {
        return TransitionToMainScreen<InventoryScreen>(payload, showTransition);
    }

    public T TransitionToScreenAndHideAll<T>(ScreenModelPayload payload = null) where T : UIScreen
    {
        SetScreenModelPayload(payload);
        // The screens under the new one stay on the stack, only deactivated, so
        // HideScreenAndRestoreScreenStack can show them again.
        foreach (UIScreen screen in ScreenManager.Instance.GetScreenStack())
        {
            screen.gameObject.SetActive(false);
        }
        return ScreenManager.Instance.PushScreen<T>();
    }

    // Undoes TransitionToScreenAndHideAll: pops the T screen and shows again the screens it hid.
    public void HideScreenAndRestoreScreenStack<T>() where T : UIScreen
    {
        ScreenManager.Instance.PopScreen<T>();
        foreach (UIScreen screen in ScreenManager.Instance.GetScreenStack())
        {
            screen.gameObject.SetActive(true);
        }
    }

    public IEnumerator TransitionToScreenFromSceneChange(string screenName, string transitionScreenName = null)
    {
        ScreenManager.Instance.PopAllScreens(true);
        ScreenManager.Instance.PushScreen(screenName, null);

        // Waits one frame after the push before hiding the overlay; with no transitionScreenName,
        // or no overlay by that name, nothing is hidden.
        yield return null;

        if (!string.IsNullOrEmpty(transitionScreenName))
        {
            UIScreen transitionScreen = ScreenManager.Instance.GetScreenOverlay(transitionScreenName);
            if (transitionScreen != null)
            {
                ScreenManager.Instance.HideScreenOverlay(transitionScreen);
            }
        }
    }

    // Makes the world map of worldDef the active map: the MapController already
    // loaded for it, else the one made from the world's map prefab.
    public IEnumerator ActivateMainScreenMap(SimWorldDefinition worldDef)
    {
        lastSelectedWorldDef = worldDef;

        MapController mapController = BlackcombServiceLocator.IsRegistered<MapController>() ? BlackcombServiceLocator.Get<MapController>() : null;
        // A map built for another world is destroyed, so the code below builds one for worldDef.
        if (mapController != null && mapController.worldDef != worldDef)
        {
            Destroy(mapController.gameObject);
            mapController = null;
        }

        // With a null worldDef, an empty mapAsset, a missing prefab or a prefab without a
        // MapController, mapController stays null and the LocationManager is not initialized.
        if (mapController == null && worldDef != null && !string.IsNullOrEmpty(worldDef.mapAsset))
        {
            GameObject prefab = Resources.Load<GameObject>(worldDef.mapAsset);
            if (prefab != null)
            {
                GameObject map = Instantiate(prefab);
                mapController = map.GetComponent<MapController>();
                if (mapController != null)
                {
                    // Initialize runs only on a newly made map; a reused map already has this
                    // worldDef.
                    mapController.Initialize(worldDef);
                }
            }
        }

        if (mapController != null)
        {
            mapController.gameObject.SetActive(true);
            BlackcombServiceLocator.Get<LocationManager>().Initialize(worldDef);
        }

        yield return null;
    }

    private void ShowTransition()
    {
        TransitionScreen transitionScreen = ScreenManager.Instance.ShowScreenOverlay<TransitionScreen>();
        if (transitionScreen != null)
        {
            transitionInProgress = true;
            StartCoroutine(HideTransition(transitionScreen));
        }
    }

    private IEnumerator HideTransition(TransitionScreen transitionScreen)
    {
        // The overlay stays up for one frame, and the flag is cleared even if the overlay was
        // destroyed meanwhile.
        yield return null;
        if (transitionScreen != null)
        {
            ScreenManager.Instance.HideScreenOverlay(transitionScreen);
        }
        transitionInProgress = false;
    }
}
