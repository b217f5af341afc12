/*
 * Builds display data for one character ability from tunable game data. The constructor first
 * looks the ID up in the ability level table, then sends IDs at or above
 * SimDataDefinition.effectBaseValue to the passive setup, which reads the effects table, and all
 * other IDs to the active setup, which reads the actions table. Both setups fill the same name,
 * description, ID, cost and icon properties. They prefer the level definition's icon and fall back
 * to a talisman set effect's icon. GetLevelDescription later reads the same level definition to
 * build per-level text.
 */
using Lornetro;
using TalviNia;
using System;
using System.Collections.Generic;

public partial class AbilityViewModel
{
    private SimActionBehaviour simActionBehaviour;
    private SimEffectBehaviour simEffectBehaviour;
    /// <summary>
    /// Set only by the constructor, and only when the level table has an entry for the ability ID;
    /// while it stays null, both Configure methods take their talisman or error branch for the
    /// icon.
    /// </summary>
    private SimAbilityLevelDefinition simAbilityLevelDefinition;

	public AbilityViewModel(int abilityId, SimTalismanSetEffectDefinition talismanSetEffectDefinition = null)
	{
        // The level lookup runs before either Configure call so that simAbilityLevelDefinition is
        // already set when the icon and MaxLevel are chosen.
        var levelDefinitions = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterAbilityLevels, 1);
        if (levelDefinitions.ContainsKey(abilityId))
        {
            simAbilityLevelDefinition = levelDefinitions[abilityId] as SimAbilityLevelDefinition;
            // HasLevelInfo is true only when a level definition exists and has at least one
            // description entry, so callers can test it before calling GetLevelDescription.
            if (simAbilityLevelDefinition.descriptions.Count > 0)
            {
                HasLevelInfo = true;
            }
            else
            {
                HasLevelInfo = false;
            }
        }
        else
        {
            HasLevelInfo = false;
        }

        if (abilityId >= SimDataDefinition.effectBaseValue)              //Assumes IDs 20M+ are passive abilities
        {
            ConfigurePassiveAbility(abilityId, talismanSetEffectDefinition);
        }
        else
        {
            ConfigureActiveAbility(abilityId);
        }
	}

    public string Name { get; private set; }
    public string Description { get; private set; }
    public Int64 Id { get; private set; }
    public int Cost { get; private set; }
    public int MaxLevel { get; private set; }
    public string Icon { get; private set; }
    public bool HasLevelInfo { get; private set; }
    public string IconPath { get; private set; }

    public void ConfigureActiveAbility(int abilityId, SimTalismanSetEffectDefinition talismanSetEffectDefinition = null)
    {
        var actions = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Actions, 1);
        var ability = actions[abilityId] as SimActionBehaviour;
        Name = LocManager.Instance.GetLocString(ability.locName);
        Description = LocManager.Instance.GetLocString(ability.locDescription);
        Id = (long)ability.id;
        // Active abilities take their cost from the action's energy cost, while the passive setup
        // always sets Cost to 0.
        Cost = ability.energyCost;
        AbilityCategory = ability.actionCategory;
        AbilityType = Type.ACTIVE;
        // The icon comes from the level definition first, then from the talisman set effect.
        // Otherwise an error is logged with the ability ID, and Icon, IconPath and MaxLevel keep
        // their current values (null, null and 0 on a new instance).
        if (simAbilityLevelDefinition != null)
        {
            // Only the file name is kept, e.g. "abilities/fire/bolt.png" becomes "bolt.png".
            Icon = System.IO.Path.GetFileName(simAbilityLevelDefinition.icon);
            // When the icon path contains a fixed substring, IconPath is its first '/'-separated
            // segment placed between two fixed strings (for "abilities/fire/bolt.png" the segment
            // is "abilities"); otherwise IconPath is a fixed fallback string.
            IconPath = simAbilityLevelDefinition.icon.Contains(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 3675)) ? string.Concat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5472), simAbilityLevelDefinition.icon.Split('/')[0], online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8560)) : online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7363);
            // MaxLevel is set only from a level definition; the talisman branch leaves it
            // unchanged.
            MaxLevel = simAbilityLevelDefinition.maxLevel;
        }
        else if (talismanSetEffectDefinition != null)
        {
            Icon = talismanSetEffectDefinition.setEffectAbilityIcon;
            IconPath = talismanSetEffectDefinition.setEffectAbilityIconPath;
        }
        else
        {
            GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5477) + Id);
        }
    }

    public void ConfigurePassiveAbility(int abilityId, SimTalismanSetEffectDefinition talismanSetEffectDefinition = null)
    {
        var effects = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects, 1);
        var ability = effects[abilityId] as SimEffectBehaviour;
        Name = LocManager.Instance.GetLocString(ability.locName);
        Description = LocManager.Instance.GetLocString(ability.locDescription);
        Id = (long)ability.id;
        Cost = 0;
        AbilityType = Type.PASSIVE;
        if (simAbilityLevelDefinition != null)
        {
            Icon = System.IO.Path.GetFileName(simAbilityLevelDefinition.icon);
            IconPath = simAbilityLevelDefinition.icon.Contains(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7268)) ? string.Concat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7688), simAbilityLevelDefinition.icon.Split('/')[0], online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 4280)) : online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6311);
            MaxLevel = simAbilityLevelDefinition.maxLevel;
        }
        else if (talismanSetEffectDefinition != null)
        {
            Icon = talismanSetEffectDefinition.setEffectAbilityIcon;
            IconPath = talismanSetEffectDefinition.setEffectAbilityIconPath;
        }
        else
        {
            GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8730) + Id);
        }
    }

    /// <summary>
    /// Returns the localized text of each description whose value at the given level is non-zero,
    /// in the order the definition enumerates them. level is 1-based, so level 1 reads index 0.
    /// simAbilityLevelDefinition must be set, which holds whenever HasLevelInfo is true.
    /// </summary>
    public List<string> GetLevelDescription(int level)
    {
        List<string> levelDescriptions = new List<string>();
        foreach(var description in simAbilityLevelDefinition.descriptions)
        {
            if (description.Value[level - 1] != 0)
            {
                // The level's value is passed for a single fixed substitution key into the
                // description key's localized string.
                levelDescriptions.Add(LocManager.Instance.GetSubstitutedLocString(description.Key, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6751) }, description.Value[level - 1]));
            }
        }
        return levelDescriptions;
    }
}
