// What the friends list screen opens on: the panel (BlackcombFriendsListScreen.State)
// and the screen it was opened from, to go back to.
public class FriendsListScreenPayload : ScreenModelPayload
{
    public int state;
    public string source;
}
