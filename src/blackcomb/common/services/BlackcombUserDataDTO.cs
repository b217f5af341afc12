namespace blackcomb.common.services {
    using System.Collections.Generic;

    /// <summary>
    /// The user's stored data the server returns on a data sync: the receipts of the purchases made.
    /// </summary>
    public class BlackcombUserDataDTO
    {
        public List<string> purchaseHistoryList { get; set; }
    }
}
