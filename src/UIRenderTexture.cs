/*
 * At Awake, creates a render texture sized to the UITexture on the same object and reduced by the
 * texture quality level. It assigns the texture both as the UITexture's image and as the camera's
 * target, so the camera's view is drawn into the UI element.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class UIRenderTexture : MonoBehaviour
{
    [SerializeField]
    private Camera renderCamera;
    [SerializeField]
    private FilterMode filter = FilterMode.Bilinear;
    [HideInInspector, SerializeField]
    public int depthBuffer = 24;

	// Use this for initialization
	void Awake() {
        UITexture uiTextureSource = GetComponent<UITexture>();
        UIRoot uiRoot = uiTextureSource.GetComponentInParent<UIRoot>();
        // The size is scaled by the UIRoot's pixel size adjustment when one is found up the
        // hierarchy, and the int cast truncates.
        int renderTextureWidth = (uiRoot != null) ? (int)(uiTextureSource.width  * uiRoot.pixelSizeAdjustment) : uiTextureSource.width;
        int renderTextureHeight = (uiRoot != null) ? (int)(uiTextureSource.height * uiRoot.pixelSizeAdjustment) : uiTextureSource.height; 
        
        //lower the resolution of the render texture to improve performance.
        if (QualitySettings.masterTextureLimit == 1)
        {
            // Example: width 400 at limit 1 becomes 400 - 100 = 300; at limit 2 or more it becomes
            // 400 - 133 = 267.
            renderTextureWidth -= renderTextureWidth / 4;
            renderTextureHeight -= renderTextureHeight / 4;
        }
        else if (QualitySettings.masterTextureLimit >= 2)
        {
            renderTextureWidth -= renderTextureWidth / 3;
            renderTextureHeight -= renderTextureHeight / 3;
        }
         

        // The depth passed here is replaced by depthBuffer two lines below.
        RenderTexture renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 1);
        // Zero antialiasing is mapped to 1, since a render texture takes 1 to mean no
        // multisampling.
        renderTexture.antiAliasing = (QualitySettings.antiAliasing == 0) ? 1 : QualitySettings.antiAliasing;
        renderTexture.filterMode = filter;
        renderTexture.depth = depthBuffer;
        uiTextureSource.mainTexture = renderTexture;
        renderCamera.targetTexture = renderTexture;
        // The aspect uses the UITexture's unscaled size, so the reduced resolution does not change
        // it.
        renderCamera.aspect = (float)uiTextureSource.width / (float)uiTextureSource.height;
    }
}
