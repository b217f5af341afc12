/*
 * Defines tunable item records for materials, echoes, runes, keys, sacrifice and slot expansion
 * tiers, souls, space maps and talismans; each constructor passes its SimDataTypes to the base.
 * Related records are reached through DataManager tables keyed by id. A space map gathers the
 * worlds whose spaceMapId matches its own id, and a talisman resolves its set effect, evolution
 * recipe, growth curve and rank data from those tables. The level-taking talisman constructor
 * copies a template's fields and scales six stats by the growth curve entry for that level.
 * Talisman recipes draw their ingredients from the rune table.
 */
using System;
using System.Collections.Generic;
using GARLETOR;

namespace Lornetro
{
  [Serializable]
  public class SimMaterialDefinition : SimItemDefinition
  {
    public bool isEvolutionMaterial;
    public string locNameDrop;
    public string locDescriptionDrop;

    public SimMaterialDefinition(SimDataTypes type) : base(type)
    {
    }
  }
  [Serializable]
  public class SimEchoDefinition : SimMaterialDefinition
  {
    public bool abilityPowerUp;
    public SimEchoDefinition() : base(SimDataTypes.Echoes)
    {
    }
  }
  [Serializable]
  public class SimRuneDefinition : SimMaterialDefinition
  {
    public SimRuneDefinition() : base(SimDataTypes.Runes)
    {
    }

    public override bool Validate()
    {
      return base.Validate();
    }
  }
  [Serializable]
  public class SimKeyDefinition : SimItemDefinition
  {
    public SimKeyDefinition() : base(SimDataTypes.Keys)
    {
    }
  }
  [Serializable]
  public class SimSacrificeTierDefinition : SimTunableObject
  {
    public int sacrificeValue;
    public string lootTable;
    public string spriteName;

    public SimSacrificeTierDefinition() : base(SimDataTypes.SacrificeTiers)
    {
    }
  }
  public class SimSlotExpansionDefinition : SimTunableObject
  {
    public int slotType;
    public int limitExpansion;
    public long item1;
    public long cost1;
    public long item2;
    public long cost2;
    public SimSlotExpansionDefinition() : base(SimDataTypes.SlotExpansion) {}
  }

  [Serializable]
  public class SimSoulDefinition : SimItemDefinition
  {
    public int modelIndex;
    public int materialIndex;

    public SimSoulDefinition() : base(SimDataTypes.Souls)
    {
    }

    public override bool Validate()
    {
      return base.Validate();
    }
  }
  [Serializable]
  public class SimSpaceMapDefinition : SimUnlockableType
  {
    public const int INVALID_ID = -1;

    public int page;
    public string encodedDialogueScript;

    public SimSpaceMapDefinition() : base(SimDataTypes.SpaceMap)
    {
    }

    [common.x.tinyjson.Exclude]
    public SimFrontEndDialogueDefinition[] Dialogue
    {
      get
      {
        SimFrontEndDialogueDefinition[] result = null;
        // Returns null when no script is stored; otherwise the string is parsed again on every
        // read, since the result is not cached.
        if (!string.IsNullOrEmpty(this.encodedDialogueScript))
        {
          // apply Escape char extension encoding/decoding
          string jsonString = TalviNia.ConvertEscapeChars.Substitute(this.encodedDialogueScript);
          var jsonTemp = common.x.tinyjson.JSON.Load(jsonString);
          common.x.tinyjson.JSON.MakeInto<SimFrontEndDialogueDefinition[]>(jsonTemp, out result);
        }
        return result;
      }
    }

    public List<SimWorldDefinition> Worlds
    {
      get
      {
        // A new list is built on each read, so callers may change it freely; it is empty when no
        // world points at this map.
        List<SimWorldDefinition> result = new List<SimWorldDefinition>();

        foreach (KeyValuePair<int, SimTunableObject> pair in DataManager.GetAllTunableObjectsOfType(SimDataTypes.World))
        {
          var world = pair.Value as SimWorldDefinition;
          // Entries that are not world definitions, or that belong to another map, are skipped.
          if (world != null && world.spaceMapId == id)
          {
            result.Add(world);
          }
        }
        return result;
      }
    }
  }
  [Serializable]
  public class SimTalismanDefinition : SimItemUpgradeableDefinition
  {
    [StringDropDownAttribute(typeof(SimTalismanTypes))]
    public string talismanType;
    public int itemNumber; // Talisman number in the orb IE Sword#001, Sword#002. NOT UNIQUE!

    public int hp;
    public int hpGrowth;
    public int atk;
    public int atkGrowth;
    public int def;
    public int defGrowth;
    public int ap;
    public int apGrowth;
    public int mr;
    public int mrGrowth;
    public int sp;
    public int spGrowth;
    public int coolDown;
    public int setEffectId;
    public bool flagged;
    public bool muted;
    [Obsolete("Moved to SimPlayerAgent. Aug 4th, 2016")]
    public bool isUnderPssAggr;
    public string talismanCharacterScriptableObject;

    public SimTalismanDefinition() : base(SimDataTypes.Talisman)
    {
      talismanCharacterScriptableObject = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9377);
    }

    /// <summary>
    /// Creates a copy of a template at a given level: fields are copied first, then the six stats
    /// are replaced by scaled values when a growth curve is found.
    /// </summary>
    public SimTalismanDefinition(SimTalismanDefinition template, int lvl) : base(SimDataTypes.Talisman, template)
    {
      talismanCharacterScriptableObject = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5276);
      this.flagged = template.flagged;
      this.muted = template.muted;
      // DataManager must be set before GrowthCurve is read below, because that property looks the
      // curve up through DataManager.
      this.DataManager = template.DataManager;
      this.itemNumber = template.itemNumber;
      this.name = template.name;
      this.talismanType = template.talismanType;
      this.affinityType = template.Affinity;
      this.starLevel = template.starLevel;
      this.level = lvl;
      // The curve id copied here is the key GrowthCurve uses a few lines down.
      this.growthCurve = template.growthCurve;
      this.hp = template.hp;
      this.hpGrowth = template.hpGrowth;
      this.atk = template.atk;
      this.atkGrowth = template.atkGrowth;
      this.def = template.def;
      this.defGrowth = template.defGrowth;
      this.ap = template.ap;
      this.apGrowth = template.apGrowth;
      this.mr = template.mr;
      this.mrGrowth = template.mrGrowth;
      this.sp = template.sp;
      this.spGrowth = template.spGrowth;
      
      SimGrowthCurveDefinition curveDef = this.GrowthCurve;
      // With no curve found, the stats keep the template values copied above.
      if (curveDef != null)
      {
        try
        {
          // Levels count from 1, so level n reads Data[n - 1]; e.g. level 3 with Data[2] = 4,
          // template hp 100 and hpGrowth 10 gives hp 140. If the index is out of range, nothing is
          // reassigned and the error is logged.
          int multiplier = curveDef.Data[this.level - 1];
          this.hp = template.hp + multiplier * this.hpGrowth;
          this.ap = template.ap + multiplier * this.apGrowth;
          this.mr = template.mr + multiplier * this.mrGrowth;
          this.sp = template.sp + multiplier * this.spGrowth;
          this.atk = template.atk + multiplier * this.atkGrowth;
          this.def = template.def + multiplier * this.defGrowth;
        }
        catch (Exception ex)
        {
          GARLETORDebug.LogError(string.Format(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 3308), template.id, this.level, ex.ToString()));
        }
      }
      // These are copied unchanged because the level does not affect them.
      this.setEffectId = template.setEffectId;
      this.evolutionRecipies = template.evolutionRecipies;
      this.effectScriptableObjectIds = template.effectScriptableObjectIds;
    }

    public override SimItemAffinityTypes Affinity
    {
      get
      {
        return this.affinityType;
      }
    }

    [common.x.tinyjson.Exclude]
    public SimTalismanSetEffectDefinition EffectDefinition
    {
      get
      {
        // Uses the indexer, so a setEffectId missing from the set effect table throws; setEffect
        // and setNumber both read through this property.
        return DataManager.GetAllTunableObjectsOfType(SimDataTypes.TalismanSetEffects)[this.setEffectId] as SimTalismanSetEffectDefinition;
      }
    }

    [common.x.tinyjson.Exclude]
    public int setEffect
    {
      get
      {
        return this.EffectDefinition.instanceId;
      }
    }

    [common.x.tinyjson.Exclude]
    public int setNumber
    {
      get
      {
        return this.EffectDefinition.setNumber;
      }
    }

    [common.x.tinyjson.Exclude]
    public SimTunableObject Effect
    {
      get
      {
        // Ids below SimDataDefinition.effectBaseValue are looked up among Actions and the rest
        // among Effects; the same split appears in
        // SimTalismanSetEffectDefinition.EffectTunableObject.
        if (setEffect < SimDataDefinition.effectBaseValue)
        {
          return DataManager.GetAllTunableObjectsOfType(SimDataTypes.Actions)[this.setEffect];
        }
        else
        {
          return DataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects)[this.setEffect];
        }
      }
    }

    [common.x.tinyjson.Exclude]
    public override int MaxLevel
    {
      get
      {
        // Star levels 1 to 5 map to their tier caps; any other value, including 0, falls back to
        // the tier 1 cap.
        switch (this.starLevel)
        {
          case 1: return GlobalVars.TalismanTier1Max;
          case 2: return GlobalVars.TalismanTier2Max;
          case 3: return GlobalVars.TalismanTier3Max;
          case 4: return GlobalVars.TalismanTier4Max;
          case 5: return GlobalVars.TalismanTier5Max;
          default: return GlobalVars.TalismanTier1Max;
        }
      }
    }

    [common.x.tinyjson.Exclude]
    public override SimRecipeDefinition EvolutionRecipe
    {
      get
      {
        // Throws if evolutionRecipies is not a key in the recipe table, or if the entry is not a
        // recipe.
        return (SimRecipeDefinition)DataManager.GetAllTunableObjectsOfType(SimDataTypes.TalismanRecipe)[this.evolutionRecipies];
      }
    }

    [common.x.tinyjson.Exclude]
    public override SimGrowthCurveDefinition GrowthCurve
    {
      get
      {
        SimTunableObject growthCurveObject = null;
        // TryGetValue yields null for an unknown curve id instead of throwing, which the
        // level-taking constructor relies on.
        DataManager.GetAllTunableObjectsOfType(SimDataTypes.TalismanGrowthCurves).TryGetValue(this.growthCurve, out growthCurveObject);
        return growthCurveObject as SimGrowthCurveDefinition;
      }
    }

    [common.x.tinyjson.Exclude]
    public override SimGrowthCurveDefinition RankDefinition
    {
      get
      {
        SimTunableObject rankDefObject = null;
        // Rank data is keyed by starLevel and stored as growth curve definitions.
        DataManager.GetAllTunableObjectsOfType(SimDataTypes.TalismanRankData).TryGetValue(this.starLevel, out rankDefObject);
        return rankDefObject as SimGrowthCurveDefinition;
      }
    }

    [common.x.tinyjson.Exclude]
    public new SimTalismanDefinition EvolutionProgression
    {
      get
      {
        // Yields null if the base result is not a talisman.
        return base.EvolutionProgression as SimTalismanDefinition;
      }
    }

    public override bool Validate()
    {
      // level is specified as 1-level cap, so we have to correct
      if (level < 1) level = 1;
      return base.Validate();
    }
  }
  [Serializable]
  public class SimTalismanBattleSetDefinition : SimTunableObject
  {
    /// <summary>
    /// Six slots, each pairing the slotNLevel field with the slotNId field of the same number.
    /// </summary>
    public int slot1Level;
    public int slot2Level;
    public int slot3Level;
    public int slot4Level;
    public int slot5Level;
    public int slot6Level;
    public int slot1Id;
    public int slot2Id;
    public int slot3Id;
    public int slot4Id;
    public int slot5Id;
    public int slot6Id;
    public SimTalismanBattleSetDefinition() : base(SimDataTypes.TalismanBattleSet)
    {
    }
  }
  [Serializable]
  public class SimTalismanSetEffectDefinition : SimTunableObject
  {
    public string instanceType;
    public int setNumber;
    public string setEffectIcon;
    public string setEffectAbilityIcon;
    public string setEffectAbilityIconPath;
    public SimTalismanSetEffectDefinition()  : base(SimDataTypes.TalismanSetEffects) {}

    public SimTunableObject EffectTunableObject
    {
      get
      {
        // Ids below effectBaseValue come from the Actions table and the rest from Effects; a
        // missing id throws.
        if (this.instanceId < SimDataDefinition.effectBaseValue)
        {
          return DataManager.GetAllTunableObjectsOfType(SimDataTypes.Actions)[this.instanceId];
        }
        else
        {
          return DataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects)[this.instanceId];
        }
      }
    }
  }
  [Serializable]
  public class SimTalismanRecipeDefinition : SimRecipeDefinition
  {
    /// <summary>
    /// Rune ids fill the ingredient fields of talisman recipes.
    /// </summary>
    public SimTalismanRecipeDefinition() : base(SimDataTypes.TalismanRecipe, SimDataTypes.Runes) {}
  }
}
