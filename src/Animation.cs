// The main battle camera's transitions, as CameraManager.triggerMainCamTransition takes them.
public class Animation
{
    public enum ANI
    {
        MAINCAM_REJOIN_BATTLE = 2,
        MAINCAM_ZOOM_CLEARWAVE = 10,
    }
}
