/*
 * Who speaks a battle dialogue line: the ally side, the enemy side or a narrator.
 */
namespace Lornetro
{
    public enum SimBattleDialogueType
    {
        Ally,
        Enemy,
        Narrator,
    }
}
