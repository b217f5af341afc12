/*
 * Two dialogue sides; Ally is zero, the enum's default value.
 */
namespace Lornetro
{
    public enum SimDialogueType
    {
        Ally,
        Enemy,
    }
}
