/*
 * Event kinds Action and Effect, the same members as SimEventBehaviourTypes.
 */
namespace Lornetro
{
    public enum SimEventTypes
    {
        Action,
        Effect,
    }
}
