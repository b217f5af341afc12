/*
 * Base for UI linkages. MapAtlas and DestroyAtlas do nothing unless overridden. FindAtlas returns
 * the registered atlas with the same name, or null when it is absent or the atlas given is null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class UILinkageMapper : PropertyAttribute {

    public virtual void MapAtlas(Dictionary<string, UIAtlas> registeredAtlas) 
    {
    
    }

    public virtual void DestroyAtlas()     
    {
    
    }

    public UIAtlas FindAtlas(UIAtlas atlas, Dictionary<string, UIAtlas> registeredAtlas) 
    {
        UIAtlas mappedAtlas = null;
        if (atlas != null) 
        {
            registeredAtlas.TryGetValue(atlas.name.ToString(), out mappedAtlas);
        }

        return mappedAtlas;
    }
}
