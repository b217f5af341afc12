/// <summary>
/// The backdrop behind Bento's account screens; screens returning from it restore their overlays.
/// </summary>
public class BentoBackgroundScreen : UIScreen
{
}
