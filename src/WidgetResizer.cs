using UnityEngine;

// Class: WidgetResizer
//
// Keeps a widget's width as the width of what it is anchored to, less the
// given left and right offsets (in pixels).
//
[RequireComponent(typeof(UIWidget))]
public class WidgetResizer : MonoBehaviour
{
    public int leftOffset;
    public int rightOffset;

    private UIWidget widget;

    public void Resize()
    {
        if (widget == null)
        {
            widget = GetComponent<UIWidget>();
        }
        if (widget == null)
        {
            return;
        }
        widget.leftAnchor.absolute = leftOffset;
        widget.rightAnchor.absolute = rightOffset;
        widget.ResetAndUpdateAnchors();
    }
}
