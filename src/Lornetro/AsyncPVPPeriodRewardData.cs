// DO NOT EDIT. This is a generated file. Any modifications to this file will be overwritten on rebuild of APVPPeriodRewardData.xml
namespace Lornetro
{
    using System;

    [Serializable]
    public class AsyncPVPPeriodRewardData : SimTunableObject
    {
        public string divisionName;

        public int victoryPointReq;

        public int rankReq;

        public Int64 reward_itemTx_id;

        public int perBattlePVPCoin;

        public string BG_name;

        public string Icon_name;

        public string Roman_name;
        
        public int VPLossReduction;
        
        public int MatchmakingStrengthMin;
        
        public int MatchmakingStrengthMax;
    }
}
