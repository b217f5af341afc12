/*
 * Tunable vortex tier pairing a vortex value with loot table and sprite names.
 */
using System;
namespace Lornetro
{
  [Serializable]
  public class SimVortexTierDefinition : SimTunableObject
  {
    public int vortexValue;
    public string lootTable;
    public string spriteName;

    public SimVortexTierDefinition() : base(SimDataTypes.VortexTiers)
    {
    }
  }
}
