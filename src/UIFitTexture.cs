using UnityEngine;

// Class: UIFitTexture
//
// Sizes its texture widget to fit inside its parent's area at the texture's
// aspect ratio (the whole texture shows, with bars on the sides left over).
//
[RequireComponent(typeof(UIWidget))]
public class UIFitTexture : MonoBehaviour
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
            widget.width = areaWidth;
            widget.height = Mathf.RoundToInt(areaWidth / aspectRatio);
        }
        else
        {
            widget.height = areaHeight;
            widget.width = Mathf.RoundToInt(areaHeight * aspectRatio);
        }
    }
}
