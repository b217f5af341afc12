using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using GARLETOR;

namespace Lornetro
{
  public sealed class SimModifierHelper : IEquatable<SimModifierHelper>
  {
    private SimModifierDefinition[] player1Mods;
    private SimModifierDefinition[] player2Mods;
    private int activeModifierCount = 0;

    public const int ModifierDomainCount = 10;

    public SimModifierHelper (params SimModifierDefinition[] activeModifiers)
    {
      this.player1Mods = new SimModifierDefinition[ModifierDomainCount];
      this.player2Mods = new SimModifierDefinition[ModifierDomainCount];

      foreach(SimModifierDefinition modifier in activeModifiers)
      {
        var targetModiferArray = this.player1Mods;
        if(modifier.target == SimModifierTarget.Player2) targetModiferArray = this.player2Mods;
        if(targetModiferArray[(int)modifier.domain] == null) 
        {
          targetModiferArray[(int)modifier.domain] = modifier;
          activeModifierCount++;
        }
      }
    }

    // Constructor generates each player modifer lists, based on the active modifier Ids (if any)
    // Supplied SimDataManager allows fetch from loaded DataTable
    public SimModifierHelper(SimDataManager manager, params int[] activeModifiers)
    {
      this.player1Mods = new SimModifierDefinition[ModifierDomainCount];
      this.player2Mods = new SimModifierDefinition[ModifierDomainCount];

      if(activeModifiers != null)
      {
        // Fetch from the DataTables
        Dictionary<int, SimTunableObject> modifierData = manager.GetAllTunableObjectsOfType( SimDataTypes.Modifier );

        foreach (int id in activeModifiers)
        {
          SimTunableObject simTunableObject = null;
          if (modifierData.TryGetValue(id, out simTunableObject))
          {
            var modifier = (simTunableObject as SimModifierDefinition);
            var targetModifierArray = this.player1Mods;
            if (modifier.target == SimModifierTarget.Player2) targetModifierArray = this.player2Mods;
            if (targetModifierArray[(int)modifier.domain] == null) 
            {
              targetModifierArray[(int)modifier.domain] = modifier;
              activeModifierCount++;
            }
          }
        }
      }
    }

    public SimModifierHelper(SimDataManager manager, BinaryReader reader)
    {
      // Fetch from the DataTables
      Dictionary<int, SimTunableObject> modifierData = manager.GetAllTunableObjectsOfType( SimDataTypes.Modifier );

      this.player1Mods = new SimModifierDefinition[ModifierDomainCount];
      this.player2Mods = new SimModifierDefinition[ModifierDomainCount];

      int savedModifierCount = reader.ReadInt32();
      for(int i=0; i< savedModifierCount; i++)
      {
        int modifierId = reader.ReadInt32();
        SimTunableObject simTunableObject = null;
        if (!modifierData.TryGetValue(modifierId, out simTunableObject)) 
        {
          continue;
        }
        SimModifierDefinition modifier = (simTunableObject as SimModifierDefinition);
        if(modifier == null)  continue;
        if(modifier.target == SimModifierTarget.Player1)
        {
          if(this.player1Mods[(int)modifier.domain] == null) { this.player1Mods[(int)modifier.domain] = modifier; activeModifierCount++; }
        }
        else
        {
          if(this.player2Mods[(int)modifier.domain] == null) { this.player2Mods[(int)modifier.domain] = modifier; activeModifierCount++; }
        }
      }
    }

    public fpInt32 CalculateFinalValue(SimModifierTarget target, SimModifierDomain domain, fpInt32 input)
    {
      var modifier = this.player1Mods[(int)domain];
      if(target == SimModifierTarget.Player2) modifier = this.player2Mods[(int)domain];

      if (modifier != null)
      {
        fpInt32 modValue = new fpInt32();
        modValue.Deserialize(modifier.rawValue);
        switch (modifier.op)
        {
          case SimModifierOp.Multiply:
            return input * modValue;
          case SimModifierOp.Divide:
            return input / modValue;
          case SimModifierOp.Sum:
            return input + modValue;
          default:
            // Unknown/invalid modifier, do nothing
            break;
        }
      }
      return input;
    }

    public int CalculateFinalValue(SimModifierTarget target, SimModifierDomain domain, int input)
    {
      return CalculateFinalValue(target, domain, new fpInt32(input)).ToInt();
    }

    /// <summary>
    /// Save the information in a ModifierHelper. This function does not send a unique ID, it is the responsibility of the serializer to determine the unique ID of the class for constructing later.
    /// </summary>
    /// <param name="writer">The BinaryWriter TO save the data TO.</param>
    public void Save(BinaryWriter writer)
    {
      writer.Write(activeModifierCount);
      for(int i=0; i<ModifierDomainCount; i++)
      {
        // Write the the Ids of the player mods if they exist
        SimModifierDefinition p1Mod = player1Mods[i];
        if(p1Mod !=null) writer.Write(p1Mod.id);
        SimModifierDefinition p2Mod = player2Mods[i];
        if(p2Mod !=null) writer.Write(p2Mod.id);
      }
    }

    /// <summary>
    /// Determines whether the specified <see cref="Blackcomb.SimModifierHelper"/> should be considered equal to this instance.
    /// </summary>
    /// <returns><c>true</c> if the active modifier count and all the active modifier ids in this <see cref="Blackcomb.SimModifierHelper"/> match the specified instance; otherwise, <c>false</c>.</returns>
    /// <param name="other">Other.</param>
    public bool Equals(SimModifierHelper other)
    {
      if(this.activeModifierCount != other.activeModifierCount) return false;
      return CompareModifierLists(this.player1Mods, other.player1Mods) && CompareModifierLists(this.player2Mods, other.player2Mods);
    }

    private bool CompareModifierLists(SimModifierDefinition[] a, SimModifierDefinition[] b)
    {
      for(int i=0; i< SimModifierHelper.ModifierDomainCount; i++)
      {
        SimModifierDefinition aDef = a[i];
        SimModifierDefinition bDef = b[i];
        if(aDef == null && bDef == null) continue;
        if(aDef != null && bDef != null && aDef.id == bDef.id) continue;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns an array of the active Id's of the modifier helper.
    /// </summary>
    /// <returns>The active modifiers identifier.</returns>
    /// <param name="target">Target.</param>
    public int[] GetActiveModifiersId(SimModifierTarget target)
    {
      var modifierArray = target == SimModifierTarget.Player1 ? this.player1Mods : this.player2Mods;
      if(modifierArray != null)
      {
        // Serialize the int32 keys list that compose the ModifierHelper
        int [] modifierIds = new int[ModifierDomainCount];
        for(int i=0; i< modifierArray.Length; i++)
        {
          if(modifierArray[i] == null) continue;
          modifierIds[i] = modifierArray[i].id;
        }
        return modifierIds;
      }
      return new int[0];
    }
  }
}
