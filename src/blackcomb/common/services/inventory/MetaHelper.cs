/*
 * Turns the JSON meta strings of item instances into dictionaries and reads values from them.
 * Every GetMetaMap overload ends in the string version, which returns a new empty map for a null
 * or empty string and otherwise parses the JSON into a string-to-string map. GetIntValueMetamap
 * does the same with integer values. Changes to a returned map stay in that map until the caller
 * serializes it back into the instance.
 */
namespace blackcomb.common.services.inventory {
    using global::common.x.tinyjson;
    using global::common.x.tinyjson.types;
    using online.common.services.itemtx;
    using System.Collections.Generic;

    public static class MetaHelper {
        public const string IntTryParse = "0";

        #region Methods

        public static Dictionary<string, string> GetMetaMap( ItemInstanceDTO itemInstanceDTO ) {
            return GetMetaMap( itemInstanceDTO.meta );
        }

        /// <summary>
        ///     Get a String Value Meta Map from IItemDataProvider
        /// </summary>
        /// <param name="itemDataProvider"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetMetaMap( IItemDataProvider itemDataProvider ) {
            return GetMetaMap( itemDataProvider.Meta );
        }

        public static Dictionary<string, string> GetMetaMap( string metaString ) {
            var meta = default( Dictionary<string, string> );
            // Null and empty meta are treated alike, so items with no meta still yield a usable
            // map that callers can add keys to.
            if ( string.IsNullOrEmpty( metaString ) ) {
                meta = new Dictionary<string, string>();
            }
            else {
                var variant = JSON.Load( metaString );
                JSON.MakeInto( variant, out meta );
            }

            return meta;
        }

        public static Dictionary<string, int> GetIntValueMetamap( string metaString ) {
            var meta = default( Dictionary<string, int> );
            if ( string.IsNullOrEmpty( metaString ) ) {
                meta = new Dictionary<string, int>();
            }
            else {
                var variant = JSON.Load( metaString );
                JSON.MakeInto( variant, out meta );
            }

            return meta;
        }

        /// <summary>
        ///     Get a string value from a meta map with ease
        /// </summary>
        public static string ReadMetaValue( Dictionary<string, string> meta, string key, string defaultValue = "", bool createIfNotExists = false ) {
            var value = string.Empty;

            // meta must not be null. With createIfNotExists, the default is inserted, so the next
            // read of that key finds it.
            if ( meta.TryGetValue( key, out value ) ) {
                return value;
            }

            if ( createIfNotExists ) {
                meta.Add( key, defaultValue );
            }

            return defaultValue;
        }
    #endregion
    }
}
