/// <summary>
/// Declares a screen type that adds nothing to what BlackcombScreen provides.
/// </summary>
public class InfoPopup : BlackcombScreen {
}
