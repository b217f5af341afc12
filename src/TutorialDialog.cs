/*
 * Tutorial speech dialog shown and hidden by activating its GameObject, with a localized label.
 * The background's width comes from the width passed to SetText plus GAP. Its height comes from
 * the label's measured height plus GAP, set at the end of the frame after each enable.
 */
using System.Collections;
using UnityEngine;
using TalviNia;

public class TutorialDialog : MonoBehaviour
{
    public UIWidget panelRoot;
    
    private const int DEFAULT_WIDTH = 300;
    private const int GAP = 60;

    public UILabel label;
    public UISprite backgroundSprite;

    public bool Initialized { get; protected set; }
    public bool Showing { get; protected set; }

    protected virtual void Awake()
    {
        Initialized = true;
    }

    public virtual void Show()
    {
        if (Showing == false)
        {
            gameObject.SetActive(true);
            Showing = true;
        }
    }
    public virtual void Hide(bool instant = false)
    {
        if (Showing)
        {
            gameObject.SetActive(false);
            Showing = false;
        }
    }
    /// <summary>
    /// A width of 0 falls back to DEFAULT_WIDTH, so the background becomes 300 + 60 = 360 wide.
    /// </summary>
    public void SetText(string text, int width = DEFAULT_WIDTH)
    {
        if (width == 0)
        {
            width = DEFAULT_WIDTH;
        }
        backgroundSprite.width = width + GAP;
        label.text = LocManager.Instance.GetLocString(text);
    }
    
    void OnEnable()
    {
        StopCoroutine(AdjustBackgroundHeightToLabel());
        StartCoroutine(AdjustBackgroundHeightToLabel());
    }

    IEnumerator AdjustBackgroundHeightToLabel()
    {
        // Waits to the end of the frame so the label has laid out its text before its height is
        // read.
        yield return new WaitForEndOfFrame();
        backgroundSprite.height = (int)label.localSize.y + GAP;
    }
}
