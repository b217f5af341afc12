/*
 * Popup whose header shows the given username in upper case; its close button pops it off the
 * screen stack.
 */
using TalviNia.Tags;

public class EmptyTrooperViewPopup : UIScreen
{
    [RagTag("Header_Label")]
    private UILabel headerLabel;
 
    public void SetUp(string username)
    {
        headerLabel.text = username.ToUpper();
    }

    [RagTagButton("Close_Btn")]
    public void OnCloseClick()
    {
        ScreenManager.Instance.PopScreen<EmptyTrooperViewPopup>();
    }
}
