using UnityEngine;

public class AnimatorBehaviourIdle : StateMachineBehaviour
{
    private int loopCount = 0;
    private const float WEIGHT_1 = 0.5f;
    private const float WEIGHT_2 = 0.3f;

    //WEIGHT_3 will be ~0.2

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //Idle will loop multiple times actually. check to see if this loop is on another "multiple", calculated ie, we dont want any other event happining
        if (loopCount != (int)stateInfo.normalizedTime)
        {
            // The integer part of normalizedTime counts finished loops, so this branch runs once
            // per loop.
            loopCount = (int)stateInfo.normalizedTime;
            //should never switch idle animation type mid idle animation.
            if (animator.GetFloat("Idle_Type") == 0f)
            {
                // Only a zero Idle_Type is replaced, so an already picked variation stays.
                animator.SetFloat("Idle_Type", RandomizeIdle());
            }
        }
    }

    /// <summary>
    /// Up to 0.5 gives 0, up to 0.8 gives 1, above that 2; a roll of 0.65 gives 1.
    /// </summary>
    private float RandomizeIdle()
    {
        float randomIdle = Random.Range(0f, 1f);
        if (randomIdle <= WEIGHT_1)
        {
            return 0f;
        }
        else if (randomIdle <= WEIGHT_1 + WEIGHT_2)
        {
            return 1f;
        }
        else
        {
            return 2f;
        }
    }
}
