/*
 * Begin restarts the named Animator state from its first frame, then hands control to the timed
 * base trigger.
 */
using UnityEngine;

public class AnimatorEventTrigger : EventTimedTrigger 
{
    [SerializeField]
    private Animator animator = null;
    [SerializeField]
    private string stateName;

    public override void Begin()
    {
        animator.Play(stateName, -1, 0.0f);
        base.Begin();
    }

    public override void End()
    {
        base.End();
    }
}
