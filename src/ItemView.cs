/*
 * Base NGUI view for an inventory item. Configure stores the model and runs SetLabels, SetSprite
 * and SetStars, the virtual hooks that subclasses extend, and then stores the press and drag
 * handlers and sets the level label. Resource items show an atlas sprite by icon name. Other items
 * load a texture asynchronously, and OnLoadedTextureAction accepts only the response for the
 * current model, caches its path and calls PostLoadingTexture to reveal it. All instances share
 * the desaturation shader through a static field that ResetStaticVariables clears, while each
 * instance keeps its own default shader for Desaturate to restore.
 */
using System.Collections;
using UnityEngine;
using Lornetro;
using TalviNia.Tags;
using online.common.services.photon;

public class ItemView : MonoBehaviour {
	//Required objects:
	[RagTag("Name_Label")]
	protected UILabel nameLabel;
	[RagTag("Desc_Label")]
	protected UILabel descriptionLabel;
	[RagTag("Item_Sprite")]
	protected UISprite sprite;
	[RagTag("Item_Texture")]
	protected UITexture texture;
	[RagTag("Stars_Panel")]
	protected UIGrid starsGrid;
	[RagTag("Level_Label")]
	protected UILabel levelLabel;
	[RagTag("Quantity_Label")]
	protected UILabel quantityLabel;
	[RagTag("Loading_Icon")]
	protected GameObject loadingSprite;

	Shader defaultShader;
	static Shader desaturatedShader;

	//Initial non-required objects:
	[SerializeField]
	GameObject[] stars;
	protected UIWidget widget;
	protected ItemViewModel model;
	//In game displayment control:
	public bool displayName = true;
	public bool displayDescription = true;
	public bool displayLevel = true;
	public bool displayStars = true;
	public bool displayQuantity = true;
	public bool displaySprite = true;
	
	/// <summary>
	/// Invoked from the NGUI OnPress and OnDrag messages with this view as the second argument. A
	/// null value means no callback runs.
	/// </summary>
	System.Action<bool, ItemView> onPressHandler;
	System.Action<Vector2, ItemView> onDragHandler;

	string localTexturePath = string.Empty;

	public static void ResetStaticVariables() {
		desaturatedShader = null;
	}

	void Awake () {
		widget = GetComponent<UIWidget>();
		defaultShader = (Shader)Singleton<BlackLoadingAirLocks>.Instance.GetUIPermanentAirLock().GetAsset(AuthenticatePhotonClientResponse.StopAllConnections("", 6919), null);
		if (desaturatedShader == null) {
            // Only the first view that wakes after start, or after ResetStaticVariables, loads
            // this shader. Later views reuse it.
            desaturatedShader = (Shader)Singleton<BlackLoadingAirLocks>.Instance.GetUIPermanentAirLock().GetAsset(AuthenticatePhotonClientResponse.StopAllConnections("", 9821), null);
		}
	}

	public ItemViewModel GetModel() {
		return model;
	}

	public void Configure(PlayerItemViewModel model) {
		Configure (model as ItemViewModel);
	}

	/// <summary>
	/// Configures ItemView with an ItemViewModel.
	/// </summary>
	/// <param name="model">Model.</param>
	public void Configure (ItemViewModel model, System.Action<bool, ItemView> onPressHandler = null, System.Action<Vector2, ItemView> onDragHandler = null){
		this.model = model;
		SetLabels ();
		SetSprite ();
		SetStars ();
		
        // The handlers are replaced on every call, so configuring without them clears any handlers
        // from an earlier configuration.
        if (this.onPressHandler != onPressHandler)
        {
		    this.onPressHandler = onPressHandler; 
        }

        if (this.onDragHandler != onDragHandler)
        {
		    this.onDragHandler = onDragHandler;
        }
		
		if (displayLevel && levelLabel != null) {
			levelLabel.gameObject.SetActive(true);
			levelLabel.text = model.Level.ToString();
		} else if(levelLabel != null && !displayLevel) {
			levelLabel.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the values for the available labels.
	/// </summary>
	protected virtual void SetLabels() {
		if (displayName && nameLabel != null) {
			nameLabel.gameObject.SafeSetActive( true );
			nameLabel.text = model.Name;
		} else if (nameLabel != null) {
			nameLabel.gameObject.SafeSetActive( false );
		}
		if (displayDescription && descriptionLabel != null) {
			descriptionLabel.gameObject.SafeSetActive( true );
			descriptionLabel.text = model.Description;
		} else if (descriptionLabel != null) {
			descriptionLabel.gameObject.SafeSetActive( false );
		}
		if (displayQuantity && quantityLabel != null) {
			quantityLabel.gameObject.SafeSetActive( true );
			quantityLabel.text = AuthenticatePhotonClientResponse.StopAllConnections("", 6421) + model.displayNumItems.ToString();
		} else if (quantityLabel != null) {
			quantityLabel.gameObject.SafeSetActive( false );
		}
		if (levelLabel != null && !displayLevel) {
			levelLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the sprite displaying the item.
	/// </summary>
    protected virtual void SetSprite()
    {
		// With displaySprite off, the sprite, texture and loading icon keep whatever state they
		// already had.
		if (!displaySprite) { return; }
		
		if (texture != null)
			texture.gameObject.SetActive (false);
		
		if (sprite != null)
			sprite.gameObject.SetActive (false);

		loadingSprite.SafeSetActive (false);
        
		bool useTexture = false;
		bool useSprite = false;
        
		// Resource items use the atlas sprite named by the icon. Every other type goes through the
		// texture loader.
		if (model.Type == SimDataTypes.ResourceType)
        {
			if (sprite != null)
			{
				useSprite = true;
                sprite.spriteName = model.Icon;
			}
        }
        else
        {
			if (texture == null)
				texture = GetComponentInChildren<UITexture>();
			if (texture != null)
			{
                useTexture = true;
				// The asset is requested only when the path differs from the one cached by the
				// last successful load. Otherwise the texture already holds it and is simply
				// shown.
				if (string.IsNullOrEmpty(localTexturePath) || localTexturePath.CompareTo(model.TexturePath + model.Icon) != 0)
				{
					loadingSprite.SafeSetActive(true);
					Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(model.TexturePath + model.Icon, OnLoadedTextureAction, null);
				}
				else
				{
					PostLoadingTexture();
				}
            }
        }

        if (sprite != null)
		    sprite.gameObject.SetActive (useSprite);

		Color affinityColor = Color.white;
		// Runes are tinted with their affinity colour. Everything else keeps white, which clears
		// any tint left by a previous model.
		if ( model.Type == SimDataTypes.Runes ) {
			RuneViewModel rune= new RuneViewModel( model.ItemDefId );
			affinityColor = UIConstants.colorPerAffinity[rune.SimDefinition.Affinity];
		}

		if (sprite != null && useSprite) sprite.color = affinityColor;
		if (texture != null && useTexture) texture.color = affinityColor;
    }
	
	/// <summary>
	/// Sets the stars for the item.
	/// </summary>
	protected void SetStars() {
		// A missing grid is looked up only when stars are to be shown. With stars off and no grid,
		// there is nothing to hide.
		if (starsGrid == null) {
			if(displayStars){
				starsGrid = GetComponentInChildren<UIGrid>();
			}else{
				return;
			}
		}
		if (displayStars && model.ShowStars) {
			starsGrid.gameObject.SetActive(true);
			for (int i = 0; i < stars.Length; ++i){
				stars[i].SetActive((model.StarLevel-1) >=i);
			}
			starsGrid.enabled = true;
			starsGrid.Reposition();
		} else {
			starsGrid.gameObject.SetActive(false);
		}
	}

	public void OnEnable() {
		StartCoroutine(RefreshCoroutine());
	}

	public IEnumerator RefreshCoroutine() {
		// Waiting until the end of the frame and then toggling the widget off and on makes NGUI
		// rebuild it after the object is enabled.
		yield return new WaitForEndOfFrame();
		Refresh();
	}

	public void Refresh() {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.enabled = false;
			widget.enabled = true;
		}
	}

	public void SetTextureAlpha(float alpha) {
		texture.alpha = alpha;
	}

	public void Desaturate(bool shouldDesaturate = true) {
		// The desaturated shader is used only on an enabled texture and only if that shader was
		// loaded. Otherwise the default shader is restored.
		if (texture.enabled && shouldDesaturate && desaturatedShader != null) {
			texture.shader = desaturatedShader;
		} else {
			texture.shader = defaultShader;
		}
    }

	protected virtual void PostLoadingTexture() {
		texture.gameObject.SetActive (true);
	}
	
	private void OnLoadedTextureAction(string path, Object obj) {
		if(this == null) { return; }
		// Drops responses for any path other than the current model's, such as a load started for
		// an item this view showed earlier.
		if (path.CompareTo(model.TexturePath + model.Icon) != 0) { return; }
		localTexturePath = path;
		loadingSprite.SafeSetActive(false);
		texture.mainTexture = obj as Texture;
		PostLoadingTexture ();
	}

	public void HideImage(){
		texture.gameObject.SetActive(false);
	}
	
	private void OnPress(bool pressed){
		if(onPressHandler != null) {
			onPressHandler(pressed, this);
		}
	}
	
	private void OnDrag(Vector2 delta){
		if(onDragHandler != null) {
			onDragHandler(delta, this);
		}
	}
}
