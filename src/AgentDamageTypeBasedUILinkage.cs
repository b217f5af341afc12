/*
 * Holds a list of damage-type entries and looks up their sprite names and atlases by damage type.
 * MapAtlas and DestroyAtlas walk every entry and repeat the single-entry atlas handling, so
 * entries that resolve to a registered atlas end up pointing at that instance.
 */
using System.Collections.Generic;
using GARLETOR;
using TalviNia;
using Lornetro;


[System.Serializable]
public class AgentDamageTypeBasedUILinkage:UILinkageMapper
{
	public AgentDamageSpriteUILinkage[] agentDamageTypeSpriteUILinkage;
	
	public override void MapAtlas(Dictionary<string, UIAtlas> registeredAtlas)
	{
		for (int i = 0; i < agentDamageTypeSpriteUILinkage.Length; i++) 
		{
			if (agentDamageTypeSpriteUILinkage[i].atlas != null)
			{
				UIAtlas foundAtlas = FindAtlas(agentDamageTypeSpriteUILinkage[i].atlas, registeredAtlas);
				if (foundAtlas != null)
				{
					agentDamageTypeSpriteUILinkage[i].atlas = foundAtlas;
				}
				else
				{
					// Dictionary.Add throws ArgumentException if this name is already a key in the
					// registry.
					registeredAtlas.Add(agentDamageTypeSpriteUILinkage[i].atlas.name.ToString(), agentDamageTypeSpriteUILinkage[i].atlas);
				}
			}
		}
	}
	
	public override void DestroyAtlas()
	{
		for (int i = 0; i < agentDamageTypeSpriteUILinkage.Length; i++) 
		{
			if (agentDamageTypeSpriteUILinkage[i].atlas != null)
			{
				agentDamageTypeSpriteUILinkage[i].atlas = null;
			}
		}
	}

	public string GetSpriteForAgentDamage(AgentDamageSpriteUILinkage.DamageType damageType)
	{
		for (int i = 0; i < agentDamageTypeSpriteUILinkage.Length; i++) 
		{
			if (agentDamageTypeSpriteUILinkage[i].damageType == damageType)
			{
				// The first match wins: if two entries share a damage type, this method and
				// GetAtlasForAgentDamage both return the earlier entry's values.
				return agentDamageTypeSpriteUILinkage[i].spriteName;
			}
		}

		return string.Empty;
	}

	public UIAtlas GetAtlasForAgentDamage(AgentDamageSpriteUILinkage.DamageType damageType)
	{
		for (int i = 0; i < agentDamageTypeSpriteUILinkage.Length; i++) 
		{
			if (agentDamageTypeSpriteUILinkage[i].damageType == damageType)
			{
				return agentDamageTypeSpriteUILinkage[i].atlas;
			}
		}

		return null;
	}

	public List<string> GetSpritesForAgentDamage( AgentDamageSpriteUILinkage.DamageType damageType)
	{
		// Unlike the single lookups, this collects every matching entry in array order, and an
		// empty list means there was no match.
		List<string> lsSpriteName = new List<string>();
		for (int i = 0; i < agentDamageTypeSpriteUILinkage.Length; i++) 
		{
			if (agentDamageTypeSpriteUILinkage[i].damageType == damageType)
			{
				lsSpriteName.Add(agentDamageTypeSpriteUILinkage[i].spriteName);
			}
		}

		return lsSpriteName;
	}
}
