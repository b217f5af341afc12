// The game's main screens, by the name of their screen object.
public enum GameScreen
{
    HomeScreen,
    WorldScreen,
    QuestScreen,
    TeamSelectionScreen,
    GameplayScreen,
    InventoryScreen,
    GachaScreen,
    PvpScreen,
    StoryScreen,
    DailyChallengesScreen,
    BlackcombFriendsListScreen,
}
