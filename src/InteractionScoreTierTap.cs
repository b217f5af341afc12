/*
 * Holds good and perfect percentages for a tap interaction and turns a result into a time offset
 * within a given length. OK and LATE map to zero.
 */
using Lornetro;
using System;
using UnityEngine;

[Serializable]
public class InteractionScoreTierTap
{
    public float good;
    public float perfect;
    
    public float GetResultTimeOffset(InteractionResultType result, float timeLength)
    {
        // Example: perfect 20 over a length of 2 gives 2 × 20 × 0.01 = 0.4.
        return timeLength * GetResultPercent(result) * 0.01f;
    }

    public float GetResultPercent(InteractionResultType result)
    {
        switch(result)
        {
            case InteractionResultType.OK:
            case InteractionResultType.LATE:
                return 0;
            case InteractionResultType.GOOD:
                return good;
            default:
                return perfect;
        }
    }
}
