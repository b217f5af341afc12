/*
 * Fills a store carousel entry for a character from a metadata dictionary. Name, star row, class
 * colour and class icon come from a CharacterViewModel, and a character texture is loaded
 * asynchronously by image name. The last loaded path is remembered, so decorating again with the
 * same image skips the load. The load callback drops any result for an image other than the one
 * most recently requested.
 */
using Lornetro;
using online.common.services.photon;
using TalviNia.Tags;
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	public class CharacterCarouselDecorator : UIDecorator
	{
		[HideInInspector, RagTag("Stars_Panel")]
		public UIGrid starsGrid;
		[HideInInspector, RagTag("Class_Line")]
		public UISprite lineSprite;
		[HideInInspector, RagTag("Class_Icon")]
		public UISprite classSprite;
		[HideInInspector, RagTag("Name_Label")]
		public UILabel nameLabel;
		[HideInInspector, RagTag("Character_Image")]
		public UITexture charTexture;
		[HideInInspector, RagTag("Loading_Icon")]
		public GameObject loadingIcon;

		private const string texturePath = "UI/Graphics/Store_AssetBundle/";
		private string imageName;
		private string localTexturePath = string.Empty;

		public override void Decorate(Dictionary<string, object> metaData)
		{
			if (metaData.ContainsKey(AuthenticatePhotonClientResponse.StopAllConnections("", 9743)))
			{
				// The profile id is converted to a long from whatever object the metadata holds.
				long profileId = System.Convert.ToInt64(metaData[AuthenticatePhotonClientResponse.StopAllConnections("", 8702)]);
				CharacterViewModel characterVM = new CharacterViewModel(profileId);
				if (nameLabel != null)
				{
					nameLabel.text = characterVM.Name;
				}
				if (starsGrid != null)
				{
					List<Transform> starChildList = starsGrid.GetChildList();
					for (int i = 0; i < starChildList.Count; i++)
					{
						// Star child i is shown when i is below StarLevel; with StarLevel 3 and 5
						// children, children 0 to 2 show and 3 to 4 hide.
						if (characterVM.StarLevel - 1 < i)
						{
							NGUITools.SetActive(starChildList[i].gameObject, false);
						}
						else
						{
							NGUITools.SetActive(starChildList[i].gameObject, true);
						}
					}
				}
				if (lineSprite != null)
				{
					// The character's Class indexes both UIConstants tables directly.
					lineSprite.color = UIConstants.classColorPalette[characterVM.Class];
				}
				if (classSprite != null)
				{
					classSprite.spriteName = UIConstants.classIcons[characterVM.Class];
				}
			}
			if (metaData.ContainsKey(AuthenticatePhotonClientResponse.StopAllConnections("", 6619)))
			{
				imageName = metaData[AuthenticatePhotonClientResponse.StopAllConnections("", 5292)] as string;
				if (charTexture != null)
				{
					// The texture stays hidden during a load and is shown again only in
					// PostLoadingTexture.
					charTexture.gameObject.SetActive(false);
					// A load starts when nothing has loaded yet or the loaded path differs from
					// the requested one; otherwise the cached texture is shown at once.
					if (string.IsNullOrEmpty(localTexturePath) || localTexturePath.CompareTo("UI/Graphics/Store_AssetBundle/" + imageName) != 0)
					{
						loadingIcon.SafeSetActive(true);
						Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock("UI/Graphics/Store_AssetBundle/" + imageName, OnLoadedTextureAction);
					}
					else
					{
						PostLoadingTexture();
					}
				}
			}
		}

		private void OnLoadedTextureAction(string path, Object obj)
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// callback arriving after destruction does nothing.
			if (this == null)
			{
				return;
			}
			// A load for an earlier imageName that finishes after a newer Decorate call is
			// ignored, and the loading icon stays on for the newer request.
			if (path.CompareTo("UI/Graphics/Store_AssetBundle/" + imageName) != 0)
			{
				return;
			}

			localTexturePath = path;
			loadingIcon.SafeSetActive(false);
			charTexture.mainTexture = obj as Texture;
			PostLoadingTexture();
		}

		private void PostLoadingTexture()
		{
			charTexture.gameObject.SetActive(true);
		}
	}
}
