/*
 * Maps a costume definition id to a fixed slot id by the costume's type, with one slot each for
 * head, torso, arms and legs.
 */
namespace blackcomb.common.services.inventory {
    using Lornetro;
    using online.common.services.itemtx;
    using System;

    public static class CostumeSlotHelper {
        public static long GetSlotIdForCostume( SimDataManager dataManager, long costumeDefId ) {
            var def = dataManager.GetTunableObjectOfType( SimDataTypes.Costumes, (int)costumeDefId ) as SimCostumeDefinition;

            switch ( def.type ) {
                case SimCostumeDefinition.Type.Head:  return 201L;
                case SimCostumeDefinition.Type.Torso: return 202L;
                case SimCostumeDefinition.Type.Arms:  return 203L;
                case SimCostumeDefinition.Type.Legs:  return 204L;
                // Any other costume type throws, with the costume definition id appended to the
                // message.
                default:                              throw new Exception( 7102.asDecStr() + costumeDefId );
            }
        }
    }
}
