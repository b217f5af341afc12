/*
 * Animates a progress bar. ProgressTo stops any running animation, then either sets the value at
 * once or starts a coroutine that lerps from the bar's current value to the target over the
 * duration. Only one animation runs at a time, and the lerp field holds it so the next call can
 * stop it.
 */
using System.Collections;
using UnityEngine;

// Class: UIProgressBarValueLerp
//
// Moves its progress bar's value to a target over a given time.
//
[RequireComponent(typeof(UIProgressBar))]
public class UIProgressBarValueLerp : MonoBehaviour
{
    private Coroutine lerp;

    public void ProgressTo(float value, float duration)
    {
        UIProgressBar bar = GetComponent<UIProgressBar>();
        if (lerp != null)
        {
            StopCoroutine(lerp);
            lerp = null;
        }
        // A duration of zero or less, or an inactive object, sets the value immediately, because
        // Unity can't start a coroutine on an inactive object.
        if (duration <= 0f || !gameObject.activeInHierarchy)
        {
            bar.value = value;
            return;
        }
        lerp = StartCoroutine(Lerp(bar, bar.value, value, duration));
    }

    private IEnumerator Lerp(UIProgressBar bar, float from, float to, float duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Clamping means a frame that overshoots lands exactly on the target, e.g. duration
            // 0.5 and elapsed 0.6 give t = 1.
            bar.value = Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration));
            yield return null;
        }
        bar.value = to;
        lerp = null;
    }
}
