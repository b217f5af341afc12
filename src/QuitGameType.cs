// Who a SimCommandQuitGame ends the game for: a negative id stands for the local player.
public static class QuitGameType
{
    public const int Resurrect = -1;
}
