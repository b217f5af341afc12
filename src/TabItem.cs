/*
 * A single tab that shows a text, carries an arbitrary data object and reports clicks through
 * onClick. It switches between two sprite names for its selected and unselected look. Every frame
 * it fits its box collider to the widget, adjusted by the indent values.
 */
using UnityEngine;
using System;
using TalviNia.Tags;

public class TabItem : MonoBehaviour 
{    
    [SerializeField] private BoxCollider boxCollider;
    [SerializeField] private UIWidget uiWidget;

	[HideInInspector, RagTag("Tab Label")] public UILabel tabLabel;
	[HideInInspector, RagTag("Tab State")] public UIButton tabButton;
	[HideInInspector, RagTag("Tab State")] public UISprite tabSprite;
	public UIAtlas spriteAtlas;
	public string enabledStatePrefabName;
	public string disabledStatePrefabName;
    /// <summary>
    /// A Vector3 assigned to a Vector2 drops its z.
    /// </summary>
    public Vector2 colliderIndentCenter = new Vector3(0f, -12.5f);
    public Vector2 colliderIndentSize = new Vector3(0f, 25f); 

	public Action<TabItem> onClick;
    public object data { get; protected set; }

	public virtual void Initialize(string text, Action<TabItem> onClick, object data = null)
	{
        this.tabLabel.text = text;
        this.data = data;
        this.onClick = onClick;
        // This sets the atlas in which the names from EnabledState and DisabledState are looked
        // up.
        this.tabSprite.atlas = spriteAtlas;
	}

    public void EnabledState()
    {
        // Normal, hover and pressed all get the same sprite, so pressing or hovering does not
        // change the look.
        tabSprite.spriteName = enabledStatePrefabName;
        tabButton.normalSprite = enabledStatePrefabName;
        tabButton.hoverSprite = enabledStatePrefabName;
        tabButton.pressedSprite = enabledStatePrefabName;
    }

    public void DisabledState()
    {
        tabSprite.spriteName = disabledStatePrefabName;
        tabButton.normalSprite = disabledStatePrefabName;
        tabButton.hoverSprite = disabledStatePrefabName;
        tabButton.pressedSprite = disabledStatePrefabName;
    }

	[RagTagButton("Tab State")]
	public void OnTabClick()
	{
		if (onClick != null) {
			onClick(this);
		}		
	}	

    void Update()
    {
        if (boxCollider != null && uiWidget != null)
        {
            // Only half of the y indent shifts the center, while the full y indent is added to the
            // size. Example: a widget with center (0,0) and size (100,40), using the default
            // indents, gives a collider with center (0,-6.25) and size (100,65).
            boxCollider.center = new Vector3(uiWidget.localCenter.x + colliderIndentCenter.x, uiWidget.localCenter.y + colliderIndentCenter.y / 2, 0f);
            boxCollider.size = new Vector3(uiWidget.localSize.x + colliderIndentSize.x, uiWidget.localSize.y + colliderIndentSize.y, 0f);
        }
    }
}
