namespace online.client.services.itemtx
{
    /// <summary>
    /// The cache keys used by the ITX client to cache ITX data.
    /// </summary>
    public static class ItemTxClientCacheKeys
    {
        /// <summary>
        /// The ITX item definition cache key used to save/load cached data.
        /// </summary>
        public const string ITEMDEF = "ItemDef";

        /// <summary>
        /// The ITX item definition tag cache key used to save/load cached data.
        /// </summary>
        public const string ITEMDEFTAG = "ItemDefTag";

        /// <summary>
        /// The ITX item definition to tag mapping cache key used to save/load cached data.
        /// </summary>
        public const string ITEMDEF_ITEMDEFTAG = "ItemDef_itemDefTag";

        /// <summary>
        /// The ITX item slot cache key used to save/load cached data.
        /// </summary>
        public const string ITEMSLOT = "ItemSlot";

        #region item transaction cache keys

        /// <summary>
        /// The ITX item transaction cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTX = "ItemTx";

        /// <summary>
        /// The ITX item transaction tag cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXTAG = "ItemTxTag";

        /// <summary>
        /// The ITX item transaction to tag mapping cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTX_ITEMTXTAG = "ItemTx_itemTxTag";

        /// <summary>
        /// The ITX item transaction param cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXPARAM = "ItemTxParam";

        /// <summary>
        /// The ITX item transaction rush price cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXRUSHPRICE = "ItemTxRushPrice";

        /// <summary>
        /// The ITX item transaction conversion param cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXCONVERSIONPARAM = "ItemTxConversionParam";

        /// <summary>
        /// The ITX item transaction delayed param cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXPARAMDELAYED = "ItemTxParamDelayed";

        /// <summary>
        /// The ITX item transaction schedule def cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXSCHEDULEDEF = "ItemTxScheduleDef";

        /// <summary>
        /// The ITX item transaction schedule instance cache key used to save/load cached data.
        /// </summary>
        public const string ITEMTXSCHEDULEINSTANCE = "ItemTxScheduleInstance";

        #endregion

        #region item instance cache keys

        /// <summary>
        /// The ITX item instance cache key used to save/load cached data.
        /// </summary>
        public const string ITEMINSTANCE = "ItemInstance";
		
        #endregion
    }
}
