/*
 * Two behaviour kinds, Action and Effect; Action is the zero default.
 */
namespace Lornetro
{
    public enum SimEventBehaviourTypes
    {
        Action,
        Effect,
    }
}
