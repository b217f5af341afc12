/*
 * Where a battle dialogue window appears on screen: left, right or centre.
 */
namespace Lornetro
{
    public enum SimBattleDialogueWindow
    {
        Left,
        Right,
        Center,
    }
}
