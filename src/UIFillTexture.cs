using UnityEngine;

// Class: UIFillTexture
//
// Sizes its texture widget to fill its parent's area at the texture's aspect
// ratio (the area is covered; what overflows is cut by the panel).
//
[RequireComponent(typeof(UIWidget))]
public class UIFillTexture : MonoBehaviour
{
    public int areaWidth = 1280;
    public int areaHeight = 720;

    public void SetTextureAspectRatio(float aspectRatio)
    {
        if (aspectRatio <= 0f)
        {
            return;
        }
        UIWidget widget = GetComponent<UIWidget>();
        float areaRatio = (float)areaWidth / areaHeight;
        if (aspectRatio > areaRatio)
        {
            widget.height = areaHeight;
            widget.width = Mathf.RoundToInt(areaHeight * aspectRatio);
        }
        else
        {
            widget.width = areaWidth;
            widget.height = Mathf.RoundToInt(areaWidth / aspectRatio);
        }
    }
}
