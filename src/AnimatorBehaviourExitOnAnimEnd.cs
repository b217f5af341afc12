/*
 * Declares a state machine behaviour whose only member is an empty constructor.
 */
using UnityEngine;

public class AnimatorBehaviourExitOnAnimEnd : StateMachineBehaviour
{
    public AnimatorBehaviourExitOnAnimEnd()
    {
    }
}
