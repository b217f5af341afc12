/*
 * Turns input on or off for every CameraInputHandler found in the scene. EnableInput stores the
 * exclusion choice, so IsTagExcluded answers according to the latest call.
 */
using UnityEngine;

public class BlackcombInputManager
{
    private static readonly string[] tutorialTags = { BlackcombTutorial.CAMERA_UI_TAG, BlackcombTutorial.CAMERA_BATTLE_TAG };

    private bool excludeTutorialCameras;

    public bool IsEnabled { get; private set; }

    public BlackcombInputManager()
    {
        IsEnabled = true;
    }

    public void EnableInput(bool isEnabled, bool excludeTutorialCameras = false)
    {
        IsEnabled = isEnabled;
        this.excludeTutorialCameras = excludeTutorialCameras;

        foreach (CameraInputHandler handler in Object.FindObjectsOfType<CameraInputHandler>())
        {
            // Enabling reaches every handler; disabling skips handlers with a tutorial camera tag
            // when exclusion was requested.
            if (isEnabled || !IsTagExcluded(handler.gameObject.tag))
            {
                handler.EnableInput(isEnabled);
            }
        }
    }

    public bool IsTagExcluded(string tag)
    {
        return excludeTutorialCameras && System.Array.IndexOf(tutorialTags, tag) >= 0;
    }
}
