using System.Collections;
using UnityEngine;

public partial class AnimatorBehaviourEventTrigger : StateMachineBehaviour
{
    public float offsetTime;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CharacterAnimator target = animator.GetComponent<CharacterAnimator>();

        if (target == null)
        {
            return;
        }

        // Fires at once only for Enter with zero offset; an Enter offset counts from entering,
        // any other case waits from the state's end.
        if (trigger == TriggerTime.Enter && offsetTime == 0)
        {
            target.OnAnimEvent(eventType);
        }
        else
        {
            // Delay is the offset for Enter, else state length plus offset, clamped at zero:
            // length 1.2 with offset -0.3 fires after 0.9 seconds.
            float delay = trigger == TriggerTime.Enter ? offsetTime : stateInfo.length + offsetTime;
            target.StartCoroutine(OnEventTrigger(Mathf.Max(0, delay), animator));
        }
    }

    IEnumerator OnEventTrigger(float time, Animator animator)
    {
        yield return new WaitForSeconds(time);
        CharacterAnimator target = animator.GetComponent<CharacterAnimator>();
        target.OnAnimEvent(eventType);
    }
}
