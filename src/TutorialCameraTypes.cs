// The cameras a tutorial clones to draw its highlights over.
public enum TutorialCameraTypes
{
    TutorialCameraUI,
    TutorialCameraBattle,
}
