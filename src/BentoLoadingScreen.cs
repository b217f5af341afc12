/// <summary>
/// The screen that covers Bento's account calls (login, linking, sync) while they run.
/// </summary>
public class BentoLoadingScreen : UIScreen
{
}
