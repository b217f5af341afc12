/*
 * Tunable data object carrying a single string field, fakename.
 */
namespace Lornetro
{
    using System;

    [Serializable]
    public class AsyncPVPFakeName : SimTunableObject
    {
        public string fakename;
    }
}
