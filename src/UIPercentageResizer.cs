using UnityEngine;

// Class: UIPercentageResizer
//
// Anchors each child widget across its share of this widget's width: child i
// of n spans from i/n to (i+1)/n.
//
[RequireComponent(typeof(UIWidget))]
public class UIPercentageResizer : MonoBehaviour
{
    public void SetWidgetAnchors()
    {
        UIWidget container = GetComponent<UIWidget>();
        int count = transform.childCount;
        if (count == 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            UIWidget child = transform.GetChild(i).GetComponent<UIWidget>();
            if (child == null)
            {
                continue;
            }
            child.leftAnchor.target = container.transform;
            child.leftAnchor.relative = (float)i / count;
            child.leftAnchor.absolute = 0;
            child.rightAnchor.target = container.transform;
            child.rightAnchor.relative = (float)(i + 1) / count;
            child.rightAnchor.absolute = 0;
            child.ResetAndUpdateAnchors();
        }
    }
}
