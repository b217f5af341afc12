/*
 * Shows a count as a row of step widgets, where a step is filled by enabling its widget. Setting
 * Value clamps the count and redraws every step at once. StepWithFX and ResetWithFx instead move
 * the count one step at a time: each step moves the effect object onto that step's widget,
 * restarts it, and waits stepDelay. These coroutines write the value field directly, so only the
 * step being played changes on each pass.
 */
using System.Collections;
using UnityEngine;

// Class: UISteppedProgressBar
//
// A progress bar made of steps (one widget a step): Value fills that many
// steps. The FX variants fill or empty them one after another, playing the
// step effect on each.
//
public class UISteppedProgressBar : MonoBehaviour
{
    public UIWidget[] steps = new UIWidget[0];
    public GameObject stepFx;
    public float stepDelay = 0.25f;

    private int value;

    public int Value
    {
        get { return value; }
        set
        {
            // The count is clamped to 0..steps.Length, so 7 on a five-step bar becomes 5 and fills
            // all five steps.
            this.value = Mathf.Clamp(value, 0, steps.Length);
            for (int i = 0; i < steps.Length; i++)
            {
                SetStep(i, i < this.value);
            }
        }
    }

    private void SetStep(int index, bool filled)
    {
        if (index >= 0 && index < steps.Length && steps[index] != null)
        {
            steps[index].enabled = filled;
        }
    }

    private IEnumerator PlayStep(int index, bool filled)
    {
        SetStep(index, filled);
        if (stepFx != null && index >= 0 && index < steps.Length && steps[index] != null)
        {
            stepFx.transform.position = steps[index].transform.position;
            // Turning the effect off and then on restarts it, even when it is already active.
            stepFx.SetActive(false);
            stepFx.SetActive(true);
        }
        yield return new WaitForSeconds(stepDelay);
    }

    public IEnumerator StepWithFX(int from, int to)
    {
        // The bar first snaps to the start count. With from 1 and to 3, it then plays steps 1 and
        // 2 filled. With from 3 and to 1, it empties steps 2 and then 1.
        Value = from;
        int target = Mathf.Clamp(to, 0, steps.Length);
        while (value < target)
        {
            yield return StartCoroutine(PlayStep(value, true));
            value++;
        }
        while (value > target)
        {
            value--;
            yield return StartCoroutine(PlayStep(value, false));
        }
    }

    public IEnumerator ResetWithFx()
    {
        while (value > 0)
        {
            value--;
            yield return StartCoroutine(PlayStep(value, false));
        }
    }
}
