/*
 * The character classes an agent may belong to, numbered from zero in declaration order.
 */
namespace Lornetro
{
    public enum SimCharacterClassTypes
    {
        Fighter,
        Tank,
        Assassin,
        Gunner,
        Mage,
        Special,
    }
}
