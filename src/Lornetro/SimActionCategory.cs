/*
 * The kinds of action. SimActionBehaviour charges energy for Secondary and empties the special bar
 * for Special.
 */
namespace Lornetro
{
    public enum SimActionCategory
    {
        Primary,
        Secondary,
        Special,
        Skill,
    }
}
