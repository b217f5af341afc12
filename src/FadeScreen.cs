/*
 * Fades a UI overlay's alpha over fadeDuration seconds, and registers itself with the service
 * locator while it exists, so other code can find it and yield on FadeIn.
 */
using System.Collections;
using UnityEngine;

// Class: FadeScreen
//
// A black overlay over the scene: FadeIn clears it over fadeDuration seconds
// (the scene fades in).
//
public class FadeScreen : MonoBehaviour
{
    [SerializeField]
    private UIWidget overlay;
    [SerializeField]
    private float fadeDuration = 0.5f;

    private void Awake()
    {
        BlackcombServiceLocator.Register(this);
    }

    private void OnDestroy()
    {
        BlackcombServiceLocator.Unregister<FadeScreen>();
    }

    public IEnumerator FadeIn()
    {
        yield return StartCoroutine(Fade(1f, 0f));
    }

    private IEnumerator Fade(float from, float to)
    {
        if (overlay == null)
        {
            yield break;
        }
        overlay.gameObject.SetActive(true);
        // Stepping by frame time makes the fade last fadeDuration seconds at any frame rate; for
        // example, 0.25 s into a 0.5 s fade from 1 to 0 gives alpha 0.5.
        for (float t = 0f; t < fadeDuration; t += Time.deltaTime)
        {
            overlay.alpha = Mathf.Lerp(from, to, t / fadeDuration);
            yield return null;
        }
        overlay.alpha = to;
        // The final alpha is set after the loop because the loop ends before reaching it; at alpha
        // 0 the overlay is hidden.
        overlay.gameObject.SetActive(to > 0f);
    }
}
