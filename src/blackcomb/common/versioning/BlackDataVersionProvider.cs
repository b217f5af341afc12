namespace blackcomb.common.versioning {
    using global::common.x.tinyjson;
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///     This class provides a server-side team decks data version provider.
    /// </summary>
    /// <seealso cref="blackcomb.common.versioning.IDataVersionProvider" />
    public class BlackDataVersionProvider : IDataVersionProvider {
        private IDictionary<string, int> _versions;

        public BlackDataVersionProvider( string serializedDataVersions ) {
            this.Load( serializedDataVersions );
        }

        private void Load( string serializedDataVersions ) {
            if ( string.IsNullOrEmpty( serializedDataVersions ) ) {
                this._versions = new Dictionary<string, int>( 1, StringComparer.Ordinal );
                return;
            }
            try {
                this._versions = JSON.Load( serializedDataVersions ).Make<Dictionary<string, int>>();
            }
            catch {
                this._versions = new Dictionary<string, int>( 1, StringComparer.Ordinal );
            }
        }

        #region IDataVersionProvider Members

        void IDataVersionProvider.UpdateVersions( IDictionary<string, int> versions ) {
            foreach ( var kvp in versions ) {
                this._versions[kvp.Key] = kvp.Value;
            }
        }

        int IDataVersionProvider.GetVersionForData( string dataType ) {
            var num_version = 0;
            if ( !this._versions.TryGetValue( dataType, out num_version ) ) {
                num_version = 1; // Don't use Blackcomb.SimDataVersionContext.DefaultDataVersion. This is onserver and it is possible that client would deliberately manipulate this from the static class
            }

            return num_version;
        }

        #endregion
    }
}
