// DO NOT EDIT. This is a generated file. Any modifications to this file will be overwritten on rebuild of APVPStreakModifierData.xml

namespace Lornetro
{
    using System;

    [Serializable]
    public class AsyncPVPStreakModifierData : SimTunableObject
    {
        public int streakNumber;
        public string streakName;
        public Int64 streakModifier_id;
    }
}
