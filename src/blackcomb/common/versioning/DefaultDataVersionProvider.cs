namespace blackcomb.common.versioning {
    using System.Collections.Generic;

    /// <summary>
    ///     This class provides a server-side default data version provider.
    /// </summary>
    /// <seealso cref="blackcomb.common.versioning.IDataVersionProvider" />
    public class DefaultDataVersionProvider : IDataVersionProvider {
        private readonly int _defaultVersionForEverything;

        public DefaultDataVersionProvider( int defaultVersionForEverythingForEverything ) {
            this._defaultVersionForEverything = defaultVersionForEverythingForEverything;
        }


        #region IDataVersionProvider Members

        int IDataVersionProvider.GetVersionForData( string dataType ) {
            return this._defaultVersionForEverything;
        }

        void IDataVersionProvider.UpdateVersions( IDictionary<string, int> versions ) {
            // do nothing on default versioning provider
        }

        #endregion
    }
}
