/*
 * Defines tunable data records for offer packs, quest battles, quest redirects, recipes and
 * progression scripts; where a constructor is shown, it passes the record's SimDataTypes to the
 * base. SimRecipeDefinition turns its three ingredient/count field pairs into a dictionary of item
 * definitions. It finds each ingredient in the DataManager table for its ingredient data type and
 * builds the dictionary once, on first access. ProgressionFunctionCall holds a function type and
 * string arguments, and SimProgressionScriptDefinition keeps an ordered list of these calls.
 */
using System;
using System.Collections.Generic;
using GARLETOR;

namespace Lornetro
{
    public class SimOfferPackDefinition : SimTunableObject
    {
        public double duration;
        public string catalogueName;
        public long offerDefId;
        public string meta;

        public SimOfferPackDefinition() : base (SimDataTypes.OfferPack) {}
    }

  [Serializable]
  public class SimQuestBattleDefinition : SimTunableObject
  {
    public int questId;
    public int battleId;
    public string battleArena;
    public string battleMusic;
    public bool hasBoss;
    public bool hasSoulDropCinematic;
    public bool hasIntro;
    public bool hasAlliesSummonIntro;
  }

  [Serializable]
  public class SimQuestRedirectMappingDefinition : SimTunableObject
  {
    public long questId;
    public long targetQuestId;
    public SimQuestRedirectMappingDefinition() : base(SimDataTypes.QuestRedirectMapping) { }
  }

  [Serializable]
  public class SimRecipeDefinition : SimTunableObject
  {
    public int count1;
    public int count2;
    public int count3;
    public int ingredient1;
    public int ingredient2;
    public int ingredient3;
    public int playerXp;
    public SimDataTypes ingredientDataType;
    /// <summary>
    /// Filled by Ingredients on first read and then reused; it is never rebuilt, so changes to the
    /// ingredient or count fields after that read do not show up.
    /// </summary>
    private Dictionary<SimItemDefinition, int> _cachedIngredients;

    public SimRecipeDefinition(SimDataTypes dataType, SimDataTypes ingredientDataType) : base(dataType) {
      this.ingredientDataType = ingredientDataType;
    }

    // Return the valid ingredients from the Recipe fields for evolutions
    public Dictionary<SimItemDefinition, int> Ingredients
    {
      get
      {
          if(_cachedIngredients == null) // cached to avoid GC
          {
            _cachedIngredients = new Dictionary<SimItemDefinition,int>();
            // Ingredient ids are looked up in this table, so an id with no entry, such as 0 when
            // no record has that id, leaves its slot out of the result.
            Dictionary<int, SimTunableObject> runeData = DataManager.GetAllTunableObjectsOfType(this.ingredientDataType);
    
            for(int i=0; i< 3; i++)
            {
              int currId = 0;
              int currCount = 0;
              // Maps the loop index to one field pair, e.g. i = 1 reads ingredient2 and count2.
              switch(i)
              {
                case 0:
                currId = this.ingredient1;
                currCount = this.count1;
                break;
    
                case 1:
                currId = this.ingredient2;
                currCount = this.count2;
                break;
    
                case 2:
                currId = this.ingredient3;
                currCount = this.count3;
                break;
    
                default:
                GARLETORDebug.LogError(string.Format(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 3226), i, this.ToString()));
                break;
              }
    
              // Tunable Objects are only runes, all other runes in slot are null
              SimTunableObject runeSlot = null;
              if(runeData.TryGetValue(currId, out runeSlot))
              {
                // Only positive counts become entries, e.g. ingredient2 = 42 with count2 = 0 adds
                // nothing; if two slots resolve to the same definition, Add throws because
                // dictionary keys must be distinct.
                if(currCount > 0) _cachedIngredients.Add((runeSlot as SimItemDefinition), currCount);
              }
            }
          }
        return _cachedIngredients;
      }
    }
  }

  [Serializable]
  public sealed class ProgressionFunctionCall
  {
    public int functionType;
    public string[] args;

    /// <summary>
    /// Marked Exclude so the JSON mapping skips this alias and only the functionType field carries
    /// the value.
    /// </summary>
    [common.x.tinyjson.Exclude]
    public int Type {
      get { return this.functionType; }
      set { this.functionType = value; }
    }

    /// <summary>
    /// Builds the text from a leading format filled with Type, then each argument with a separator
    /// between neighbours (none after the last), then a closing format; with null args only the
    /// leading and closing parts appear.
    /// </summary>
    public override string ToString ()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.AppendFormat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 11156), Type);
      if (args != null)
      {
        for (int i = 0; i < args.Length; i++)
        {
          sb.Append(args[i]);
          if (i < args.Length - 1)
          {
            sb.Append(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7994));
          }
        }
      }
      sb.AppendFormat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6805), new object[0]);
      return sb.ToString();
    }
  }

  [Serializable]
  public sealed class SimProgressionScriptDefinition : SimTunableObject
  {
    public List<ProgressionFunctionCall> expressions;

    public SimProgressionScriptDefinition() : base( SimDataTypes.ProgressionScript)
    {
      // Starts empty rather than null so calls can be appended straight away.
      expressions = new List<ProgressionFunctionCall>();
    }
  }
}
