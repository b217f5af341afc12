using System.Collections;
using UnityEngine;

// Class: UIWidgetColorOverTime
//
// Plays a colour change on a widget: from its colour to a flash colour and
// back over the duration; Execute starts it after a delay.
//
public class UIWidgetColorOverTime : MonoBehaviour
{
    public UIWidget widget;
    public Color flashColor = Color.white;
    public float duration = 0.5f;

    private Coroutine running;

    public void Execute(float delay)
    {
        if (widget == null)
        {
            widget = GetComponent<UIWidget>();
        }
        if (widget == null || !gameObject.activeInHierarchy)
        {
            return;
        }
        if (running != null)
        {
            StopCoroutine(running);
        }
        running = StartCoroutine(Play(delay));
    }

    private IEnumerator Play(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        Color original = widget.color;
        float half = Mathf.Max(duration * 0.5f, 0.0001f);
        for (float t = 0f; t < half; t += Time.deltaTime)
        {
            widget.color = Color.Lerp(original, flashColor, t / half);
            yield return null;
        }
        for (float t = 0f; t < half; t += Time.deltaTime)
        {
            widget.color = Color.Lerp(flashColor, original, t / half);
            yield return null;
        }
        widget.color = original;
        running = null;
    }
}
