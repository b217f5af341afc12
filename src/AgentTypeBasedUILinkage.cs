/*
 * Wraps one optional sprite and atlas entry and exposes it through getters that return empty or
 * null values when the entry is absent. MapAtlas and DestroyAtlas apply the shared atlas handling
 * to that entry.
 */
using System.Collections.Generic;
using GARLETOR;
using TalviNia;
using Lornetro;


[System.Serializable]
public class AgentTypeBasedUILinkage:UILinkageMapper
{
	public AgentTypeSpriteUILinkage agentTypeSpriteUILinkage;

	public override void MapAtlas(Dictionary<string, UIAtlas> registeredAtlas)
	{
		// The two unbraced ifs nest, so the block runs only when both the entry and its atlas are
		// set.
		if (agentTypeSpriteUILinkage != null)
		if (agentTypeSpriteUILinkage.atlas != null)
		{
			UIAtlas foundAtlas = FindAtlas(agentTypeSpriteUILinkage.atlas, registeredAtlas);
			if (foundAtlas != null)
			{
				agentTypeSpriteUILinkage.atlas = foundAtlas;
			}
			else
			{
				registeredAtlas.Add(agentTypeSpriteUILinkage.atlas.name.ToString(), agentTypeSpriteUILinkage.atlas);
			}
		}
	}

	public override void DestroyAtlas()
	{
		if (agentTypeSpriteUILinkage != null)
		if (agentTypeSpriteUILinkage.atlas != null)
		{
			agentTypeSpriteUILinkage.atlas = null;
		}
	}

	public string GetSpriteForAgent()
	{
		if (agentTypeSpriteUILinkage != null)
		{
			return agentTypeSpriteUILinkage.spriteName;
		}
		else
			return string.Empty;
	}

	public UIAtlas GetAtlasForAgent()
	{
		if (agentTypeSpriteUILinkage != null)
		{
			return agentTypeSpriteUILinkage.atlas;
		}
		else
			return null;
	}

	/// <summary>
	/// Returns null, not an empty list, when there is no entry.
	/// </summary>
	public List<string> GetSpritesForAgent()
	{
		if (agentTypeSpriteUILinkage != null)
			return new List<string> () { agentTypeSpriteUILinkage.spriteName };
		else
			return null;
	}

}
