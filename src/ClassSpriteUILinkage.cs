/*
 * One class-to-sprite entry that maps its own atlas: it adopts the registered atlas with the same
 * name, or registers its own so later linkages share it, and DestroyAtlas drops the reference.
 */
using Lornetro;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClassSpriteUILinkage : UILinkageMapper
{
    public SimCharacterClassTypes classType;
    public UIAtlas atlas;
    public string spriteName;

    public override void MapAtlas(Dictionary<string, UIAtlas> registeredAtlas)
    {
        if (atlas != null)
        {
            UIAtlas mappedAtlas = FindAtlas(atlas, registeredAtlas);

            if (mappedAtlas != null)
            {
                atlas = mappedAtlas;
            }
            else
            {
                registeredAtlas.Add(atlas.name.ToString(), atlas);
            }
        }
    }

    public override void DestroyAtlas()
    {
        if (atlas != null)
        {
            atlas = null;
        }
    }
}
