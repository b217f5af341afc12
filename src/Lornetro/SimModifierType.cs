/*
 * Base for tunable records that keep a comma-separated list of modifier ids; Modifiers resolves
 * that list against the Modifier table on first read and caches the array.
 */
using System;

namespace Lornetro
{
  [Serializable]
  public abstract class SimModifierType : SimTunableObject
  {
    public string encodedModifierList;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private SimModifierDefinition[] modifiers;

    public SimModifierDefinition[] Modifiers
    {
      get
      {
        // The parsed array is cached even when empty, so later changes to encodedModifierList are
        // not seen.
        if (modifiers == null) ExtractModifiers(encodedModifierList, out modifiers);
        return modifiers;
      }
    }

    public SimModifierType(SimDataTypes type) : base(type)
    {
    }

    protected void ExtractModifiers(string encodedString, out SimModifierDefinition[] array)
    {

      if (string.IsNullOrEmpty(encodedString))
      {
        array = new SimModifierDefinition[0];
      }
      else
      {
        // generate a new modifiers list
        string[] stringArray = encodedString.Split(new char[] { ',' });
        array = new SimModifierDefinition[stringArray.Length];
        System.Collections.Generic.Dictionary<int, SimTunableObject> tunableObjects = DataManager.GetAllTunableObjectsOfType(SimDataTypes.Modifier);
        for (int i=0;i<stringArray.Length;i++)
        {
          // E.g. "3,7" gives two entries; a non-numeric entry makes int.Parse throw, a missing id
          // throws, and an entry of another type becomes null.
          int modifierId = int.Parse(stringArray[i]);
          array[i] = tunableObjects[modifierId] as SimModifierDefinition;
        }
      }
    }
  }
}
