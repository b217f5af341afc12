/*
 * A base for panels that cover a synchronous data load with a loading overlay, then fade the
 * overlay out after a delay.
 */
using TalviNia.Tags;
using System;
using UnityEngine;

public class UILoadingPanel : MonoBehaviour
{
    [SerializeField]
    protected GameObject loadingPanel;

    protected void ShowLoadingScreen(Action dataLoader, float delay = 0.75f)
    {
        // Nothing happens while the object is inactive in the hierarchy, because the fade
        // coroutine could not start.
        if (gameObject.activeInHierarchy)
        {
            loadingPanel.SafeSetActive(true);
            loadingPanel.GetComponent<UIPanel>().alpha = 1f;

            dataLoader();

            StartCoroutine(Coroutines.Delay(delay, FadeOutLoadingScreen));
        }
    }

    protected void FadeOutLoadingScreen()
    {
        // With a TweenAlpha present, the panel fades from 1 to 0 over 0.3 s and stays active.
        // Without one, it is switched off at once.
        TweenAlpha alphaTween = loadingPanel.GetComponent<TweenAlpha>();
        if (alphaTween != null)
        {
            alphaTween.from = 1.0f;
            alphaTween.to = 0.0f;
            alphaTween.duration = 0.3f;
            alphaTween.PlayForward();
        }
        else
        {
            loadingPanel.SafeSetActive(false);
        }
    }
}
