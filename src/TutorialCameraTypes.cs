/// <summary>
/// The cameras a tutorial draws its highlights with: over the UI or over the battle.
/// </summary>
public enum TutorialCameraTypes
{
    TutorialCameraUI,
    TutorialCameraBattle
}
