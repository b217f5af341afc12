namespace blackcomb.common.services.hash {
    using System;

    public static class BlackcombXxHashEx {
        #region Constants / static Data

        // <remarks>Constants for XXHash, must not modify</remarks>
        private const ulong
                            PRIME64_1 = 11400714785074694791UL;

        private const ulong PRIME64_2 = 14029467366897019727UL;
        private const ulong PRIME64_3 = 1609587929392839161UL;
        private const ulong PRIME64_4 = 9650029242287828579UL;
        private const ulong PRIME64_5 = 2870177450012600261UL;

        #endregion

        private static readonly bool IsLittle = BitConverter.IsLittleEndian;
    }
}
