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

        // Fires at once only for Enter with zero offset; any other case waits from the state's
        // end, so an Enter offset also counts from there.
        if (trigger == TriggerTime.Enter && offsetTime == 0)
        {
            target.OnAnimEvent(eventType);
        }
        else
        {
            // Delay is state length plus offset, clamped at zero: length 1.2 with offset -0.3
            // fires after 0.9 seconds.
            target.StartCoroutine(OnEventTrigger(Mathf.Max(0, stateInfo.length + offsetTime), animator));
        }
    }

    IEnumerator OnEventTrigger(float time, Animator animator)
    {
        yield return new WaitForSeconds(time);
        CharacterAnimator target = animator.GetComponent<CharacterAnimator>();
        target.OnAnimEvent(eventType);
    }
}
