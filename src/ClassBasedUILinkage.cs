/*
 * Maps character classes to a sprite name and atlas for UI. The entry array is searched in order,
 * so the first entry for a class wins. Atlas references are shared through a registry keyed by
 * atlas name.
 */
using Lornetro;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClassBasedUILinkage : UILinkageMapper
{
    public ClassSpriteUILinkage[] classSpriteLinkage;

    /// <summary>
    /// For each entry that has an atlas, swaps in the instance already registered under the same
    /// name, or registers this one so later linkages reuse it; two entries whose atlases are both
    /// named X end up on whichever was registered first.
    /// </summary>
    public override void MapAtlas(Dictionary<string, UIAtlas> registeredAtlas)
    {
        for (int i = 0; i < classSpriteLinkage.Length; ++i)
        {
            if (classSpriteLinkage[i].atlas != null)
            {
                UIAtlas mappedAtlas = FindAtlas(classSpriteLinkage[i].atlas, registeredAtlas);

                if (mappedAtlas != null)
                {
                    classSpriteLinkage[i].atlas = mappedAtlas;
                }
                else
                {
                    registeredAtlas.Add(classSpriteLinkage[i].atlas.name.ToString(), classSpriteLinkage[i].atlas);
                }
            }
        }
    }

    public override void DestroyAtlas()
    {
        for (int i = 0; i < classSpriteLinkage.Length; ++i)
        {
            if (classSpriteLinkage[i].atlas != null)
            {
                classSpriteLinkage[i].atlas = null;
            }
        }
    }

    public string GetSpriteForClass(SimCharacterClassTypes classType)
    {
        for (int i = 0; i < classSpriteLinkage.Length; ++i)
        {
            if (classSpriteLinkage[i].classType == classType)
            {
                return classSpriteLinkage[i].spriteName;
            }
        }

        // An empty string, not null, signals that no entry exists for the class.
        return string.Empty;
    }

    public UIAtlas GetAtlasForClass(SimCharacterClassTypes classType)
    {
        for (int i = 0; i < classSpriteLinkage.Length; ++i)
        {
            if (classSpriteLinkage[i].classType == classType)
            {
                return classSpriteLinkage[i].atlas;
            }
        }

        return null;
    }
}
