/*
 * Two dialogue positions; Left is zero, the enum's default value.
 */
namespace Lornetro
{
    public enum SimDialoguePosition
    {
        Left,
        Right,
    }
}
