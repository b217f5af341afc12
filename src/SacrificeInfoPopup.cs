using TalviNia.Tags;

// Class: SacrificeInfoPopup
//
// The sacrifice screen's information about what a sacrifice gives back.
//
public class SacrificeInfoPopup : BlackcombScreen
{
    [RagTagButton("Close_Btn")]
    public void OnCloseClick()
    {
        ScreenManager.Instance.PopScreen<SacrificeInfoPopup>();
    }
}
