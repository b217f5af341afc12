/*
 * Shows one interaction hint on screen. Setup stores the hint data; for a full hint it fills the
 * localized label and the optional icon, and otherwise it hides both. OnEnable restarts the finger
 * and rewinds the label's alpha tween from that stored data, so it does nothing until Setup has
 * run. Update keeps the icon beside the label each frame. ExpireHint fades the label and then
 * deactivates the object, or deactivates it at once when no fade tween was found.
 */
using Lornetro;
using TalviNia;
using System.Collections;
using UnityEngine;

public class InteractionHintInstance : MonoBehaviour
{
    public UILabel label;
    public UISprite icon;
    public InteractionHintFinger finger;
    
    InteractionHintData data;
    TweenAlpha fadeOut;

    public void Setup(InteractionHintSystem.ShowType showType, InteractionHintData data)
    {
        this.data = data;

        // text and icon are only shown on full hint
        if(showType == InteractionHintSystem.ShowType.Full)
        {
            if(label != null)
            {
                label.text = LocManager.Instance.GetLocString(data.locID_hintText);
                label.gameObject.SetActive(true);
                // fadeOut is assigned only on a full hint that has a label. A partial hint keeps
                // whatever tween an earlier full Setup stored, because the field is never cleared.
                fadeOut = label.GetComponent<TweenAlpha>();
            }
            else
            {
                GARLETORDebug.LogError("LOC: no text");
            }

            // The icon is shown only when the sprite data, its atlas and its sprite name are all
            // present. Otherwise it is hidden so an earlier hint's icon does not stay visible.
            if(data.iconSprite != null && data.iconSprite.atlas != null && !string.IsNullOrEmpty(data.iconSprite.spriteName))
            {
                icon.atlas = data.iconSprite.atlas;
                icon.spriteName = data.iconSprite.spriteName;
                icon.gameObject.SetActive(true);
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }
        else
        {
            label.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
        }

        finger.Reset();
    }

    public void Update()
    {
        if(icon.gameObject.activeSelf)
        {
            // do it every frame because label size changes in runtime when text loads
            Vector3 pos = label.transform.position;
            icon.transform.position = pos;
            Vector3 newPosition = icon.transform.localPosition;
            // Places the icon's centre past the label's right edge by half the label's printed
            // width, plus half the icon width, plus a 10-unit gap. Example: label at x 0, printed
            // width 200, icon width 40 gives 0 + 120 + 10 = 130.
            newPosition.x = label.transform.localPosition.x + (label.printedSize.x + icon.width) / 2f + 10f;
            icon.transform.localPosition = newPosition;
        }
    }

    public void OnEnable()
    {
        // data is set first in Setup in OnInteractionStart
        if(data == null)
        {
            return;
        }

        // should reset everything here, because its value is changed in Setup
        finger.gameObject.SetActive(true);
        if (data.fingerEvent == InteractionHintData.FingerTapEvent.Always)
        {
            StartTapping();
        }

        if(fadeOut != null)
        {
            fadeOut.ResetToBeginning();
        }
    }
    
    /// <summary>
    /// Play single finger tap animation
    /// </summary>
    public void Tap()
    {
        finger.Tap();
    }

    /// <summary>
    /// Start tapping without stopping until disable
    /// </summary>
    public void StartTapping()
    {
        finger.StartTapping();
    }

    public void ExpireHint()
    {
        float duration = 0f;

        // do fade if its available
        if(fadeOut != null)
        {
            fadeOut.ResetToBeginning();
            fadeOut.PlayForward();
            fadeOut.enabled = true;
            duration = fadeOut.duration;

            // StartCoroutine fails on an inactive GameObject. In that case the tween still plays,
            // but no deactivation is scheduled.
            if(gameObject.activeSelf)
            {
                StartCoroutine(DisableAfterDuration(duration));
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    
    public IEnumerator DisableAfterDuration(float duration)
    {
        // The finger hides immediately while the label fades. After the tween's duration, the
        // tween is disabled and rewound so the next fade starts from its beginning.
        finger.gameObject.SetActive(false);
        yield return new WaitForSeconds(duration);
        fadeOut.enabled = false;
        fadeOut.ResetToBeginning();
        gameObject.SetActive(false);
    }
}
