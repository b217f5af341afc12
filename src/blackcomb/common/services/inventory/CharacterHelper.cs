/*
 * Reads and writes character state kept in an item instance's JSON meta string. Each setter parses
 * the meta into a string map, changes one key and serializes the map back into the DTO without
 * type hints, while the readers only parse. Ability levels are read into eight slots in a fixed
 * order, and any level missing from the map counts as 1.
 */
namespace blackcomb.common.services.inventory {
    using global::common.x.tinyjson;
    using online.common.services.itemtx;
    using System.Collections.Generic;

    public static class CharacterHelper {
        #region Constants

        #endregion

        #region static public Members

        public static void LockCharacter( ItemInstanceDTO characterInstanceDTO, bool isLocked ) {
            var meta = MetaHelper.GetMetaMap( characterInstanceDTO );
            // Only this one key is set; the other meta entries are written back from the parsed
            // map.
            meta[8728.asDecStr()] = isLocked ? 8361.asDecStr() : 9868.asDecStr();

            characterInstanceDTO.meta = JSON.Dump( meta, EncodeOptions.NoTypeHints );
        }

        public static bool IsCharacterLocked( ItemInstanceDTO characterInstanceDTO ) {
            var meta = MetaHelper.GetMetaMap( characterInstanceDTO );
            var lockedValue = MetaHelper.ReadMetaValue( meta, 6173.asDecStr(), 9970.asDecStr()  );
            // Ordinal comparison means the stored value must match exactly, including case. A
            // missing key yields the default value passed to ReadMetaValue.
            return 0 == string.Compare( lockedValue, 8464.asDecStr() , System.StringComparison.Ordinal );
        }

        public static void SetRepCharacter( ItemInstanceDTO charInstance, bool isRep ) {
            var meta = MetaHelper.GetMetaMap( charInstance.meta );
            meta[9106.asDecStr()] = isRep ? 9367.asDecStr() : 9635.asDecStr();
            charInstance.meta = JSON.Dump( meta, EncodeOptions.NoTypeHints );
        }

        public static int[] GetAbilityLevelsFromMeta( ItemInstanceDTO dto ) {
            var meta = MetaHelper.GetMetaMap( dto.meta );
            return GetAbilityLevelsFromMeta( meta );
        }

        public static int[] GetAbilityLevelsFromMeta( Dictionary<string, string> metaMap ) {
            // The results of TryGetAbilityLevel are ignored, so a missing ability just leaves 1 in
            // its position.
            var levels = new int[8];
            TryGetAbilityLevel( metaMap, 8824.asDecStr(), out levels[0] ); // BasicPast
            TryGetAbilityLevel( metaMap, 9148.asDecStr(), out levels[1] ); // BasicPresent
            TryGetAbilityLevel( metaMap, 7355.asDecStr(), out levels[2] ); // BasicFuture
            TryGetAbilityLevel( metaMap, 8103.asDecStr(), out levels[3] ); // EnergyPast
            TryGetAbilityLevel( metaMap, 5895.asDecStr(), out levels[4] ); // EnergyPresent
            TryGetAbilityLevel( metaMap, 8225.asDecStr(), out levels[5] ); // EnergyFuture
            TryGetAbilityLevel( metaMap, 6501.asDecStr(), out levels[6] ); // Special
            TryGetAbilityLevel( metaMap, 8627.asDecStr(), out levels[7] ); // Passive
            return levels;
        }

        public static bool TryGetAbilityLevel( Dictionary<string, string> meta, string key, out int result ) {
            // Result starts at 1, so a null map or a missing key reports level 1 while returning
            // false.
            result = 1;
            var stringValue = string.Empty;

            if ( meta != null && meta.TryGetValue( key, out stringValue ) ) {
                result = MetaKeys.GetAbilityLevelValue( stringValue );
                return true;
            }

            return false;
        }

        #endregion
    }
}
