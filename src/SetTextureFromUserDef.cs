using UnityEngine;
using TalviNia;
using Lornetro;					// to use the asset airlock

/// <summary>
/// Set texture from user def.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class SetTextureFromUserDef : MonoBehaviour
{
	private UserDefContext context;								// user def context
	private const string TEXTURE_PATH = "UI/Graphics/";			// asset path

	private void OnEnable()
	{
		context = GetComponentInParent<UserDefContext>();
		context.DataChanged += HandleDataChanged;			// hook the event
		HandleDataChanged();
	}

	private void OnDisable()
	{
		context.DataChanged -= HandleDataChanged;			// drop event for memory efficiency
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
		BlackLoadingAirLocks.Instance.GetAssetIntoMainActiveAirlock(TEXTURE_PATH + context.Data.texture, OnLoadedTexture);
	}

	private void OnLoadedTexture(string path, Object obj)
	{
		if (this == null)
		{
			return;
		}
		UITexture uiRawTexture = GetComponent<UITexture>();
		uiRawTexture.mainTexture = obj as Texture;
	}
}
