/*
 * Drives a player's special meter. Configure shows or hides the bar depending on HasEddie.
 * UpdateSpecial turns a raw value and its maximum into a fraction, and when the meter is full a
 * TweenAlpha on the bar is switched on.
 */
using Lornetro;
using GARLETOR;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    [RagTag("Player_Name")]
    private UILabel playerNameLabel;

    [RagTag("Special_Bar")]
    private TweenAlpha specialBarTween;

    [RagTag("Special_Container")]
    private UIProgressBar specialProgressBar;

    private void Start()
    {
    }

    public void Configure(SimPlayerChallenger playerChallenger)
    {
        bool show = playerChallenger.HasEddie();
        ToggleUISpecialBar(show);
    }

    public void UpdateSpecial(int special, int maxSpecial)
    {
        // Float division: 50 of 100 gives 0.5. A maxSpecial of 0 gives Infinity, which counts as
        // full, or NaN for 0/0, which does not.
        float percent = (float)special / (float)maxSpecial;
        UpdateUISpecialBar(percent);
    }

    private void UpdateUISpecialBar(float percent)
    {
        if (specialProgressBar != null)
        {
            specialProgressBar.value = percent;
            if (percent >= 1f)
            {
                specialBarTween.enabled = true;
            }
            else
            {
                // Stopping the tween and forcing alpha back to 1 keeps a partly filled bar from
                // staying half faded.
                specialBarTween.enabled = false;
                specialBarTween.value = 1f;
            }
        }
    }

    private void ToggleUISpecialBar(bool show)
    {
        specialProgressBar.gameObject.SafeSetActive(show);
    }
}
