/*
 * Named action slots, numbered from zero in declaration order: basic, energy, two specials and two
 * extras.
 */
namespace Lornetro
{
    public enum SimActionType
    {
        Basic,
        Energy,
        Special1,
        Special2,
        Extra1,
        Extra2,
    }
}
