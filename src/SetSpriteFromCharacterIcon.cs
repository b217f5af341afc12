/*
 * Loads the icon texture of the parent CharacterDefContext's character through the main active
 * airlock and assigns it to the required UITexture, on enable and on each data change.
 */
using System;
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class SetSpriteFromCharacterIcon : MonoBehaviour
{
    private CharacterDefContext context;
    private const string TEXTURE_PATH = "UI/Graphics/";

    private void OnEnable()
    {
        context = GetComponentInParent<CharacterDefContext>();
        context.DataChanged += HandleDataChanged;
        HandleDataChanged();
    }

    private void OnDisable()
    {
        context.DataChanged -= HandleDataChanged;
    }
       	
    private void HandleDataChanged()
    {
        if (context.Data != null)
        {
            UpdateTexture();
        }
    }

    private void UpdateTexture()
    {
		// The path is UI/Graphics/, then the sprite path, a slash and the sprite name. The loaded
		// asset arrives later in OnLoadedTexture.
		Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock("UI/Graphics/"+context.Data.spritePath+"/"+context.Data.spriteName, OnLoadedTexture);
    }

    private void OnLoadedTexture(string path, UnityEngine.Object obj)
    {
        // Unity's null check skips the assignment when this component was destroyed before the
        // load callback ran.
        if (this == null) 
        {
            return;
        }
        UITexture texture = GetComponent<UITexture>();
        texture.mainTexture = obj as Texture;
    }
}
