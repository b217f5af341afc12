using UnityEngine;

public partial class AnimatorBehaviourEventTrigger
{
    // Whether the event fires as the state is entered or once it has played through.
    public enum TriggerTime
    {
        Enter,
        Exit,
    }

    public TriggerTime trigger;
    public CharacterAnimator.StateEventTypes eventType;
}
