/*
 * Replaces the animator's runtime controller with secondaryController on entering or on exiting
 * the state, as swapTime selects, and sets Idle_Type to 0, the only value from which
 * AnimatorBehaviourIdle picks a new idle variant.
 */
using UnityEngine;

public partial class ChangeAnimationController : StateMachineBehaviour
{
    public const string IDLE_TYPE = "Idle_Type";

    public RuntimeAnimatorController secondaryController;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // With no secondary controller set, nothing is swapped or reset.
        if (swapTime == SwapTriggerState.OnEnter && secondaryController != null)
        {
            animator.runtimeAnimatorController = secondaryController;
            animator.SetFloat("Idle_Type", 0); //reset random
        }
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (swapTime == SwapTriggerState.OnExit && secondaryController != null)
        {
            animator.runtimeAnimatorController = secondaryController;
            animator.SetFloat("Idle_Type", 0); //reset random
        }
        base.OnStateExit(animator, stateInfo, layerIndex);
    }


}
