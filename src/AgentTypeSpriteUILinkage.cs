/*
 * Holds one sprite name with its atlas. MapAtlas reuses a matching registered atlas when FindAtlas
 * returns one and otherwise adds this atlas under its name, while DestroyAtlas drops the
 * reference.
 */
using System.Collections.Generic;
using GARLETOR;
using TalviNia;
using Lornetro;


[System.Serializable]
public class AgentTypeSpriteUILinkage : UILinkageMapper {

	public UIAtlas atlas;
	public string spriteName;

	public override void MapAtlas(Dictionary<string, UIAtlas> registeredAtlas)
	{
		if (atlas != null)
		{
			UIAtlas foundAtlas = FindAtlas(atlas, registeredAtlas);
			if (foundAtlas != null)
			{
				atlas = foundAtlas;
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
