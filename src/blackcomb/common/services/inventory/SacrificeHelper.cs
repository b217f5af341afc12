namespace blackcomb.common.services.inventory {
    using Lornetro;
    using com.belrotra.blackcomb.common.deck;
    using System;

    public static class SacrificeHelper {
        #region Methods

        public static float GetSacrificeRarityLevelFloat( int starLevel ) {
            switch ( starLevel ) {
                case (int)RarityType.Five:
                    return SacrificeVars.rarityLevelFloat5;
                case (int)RarityType.Four:
                    return SacrificeVars.rarityLevelFloat4;
                case (int)RarityType.Three:
                    return SacrificeVars.rarityLevelFloat3;
                case (int)RarityType.Two:
                    return SacrificeVars.rarityLevelFloat2;
                case (int)RarityType.One:
                default:
                    return SacrificeVars.rarityLevelFloat1;
            }
        }

        public static int CalculateSacrificeValue( long charLevel, int charMaxLevel, int charStarLevel, int shardCount, int sacrificeValue ) {
            var totalSacrificePowerFloat = (float)sacrificeValue;
            var slashStarLevelFloat = 1f - GetSacrificeRarityLevelFloat( charStarLevel );
           
            var levelFloat = (float)( charLevel - 1 ) / ( charMaxLevel - 1 );

            var oneStarLevelPercentage = slashStarLevelFloat * levelFloat + GetSacrificeRarityLevelFloat( charStarLevel );

            var skillShardsValue = SacrificeVars.skillShardValue * shardCount;

            return (int)Math.Floor( totalSacrificePowerFloat * oneStarLevelPercentage + skillShardsValue  );
        }

        public static int GetSkillShardCount( string charMeta ) {

            var metaMap = MetaHelper.GetMetaMap( charMeta );

            // in old design, there are five abilities, BasicAttack, DefenseBoost
            // EnergyAttack, NormalAttack, and Enhancer.
            // now, there are 8 abilities, which are BasicPastAttack, BasicPresentAttack, BasicFutureAttack,
            // EnergyPastAttack, EnergyPresentAttack, EnergyFutureAttack, Special, Passive.
            // So, for calculate the sacrificeValue, we need to retrieve the BasicPastAttack value, BasicPresentAttack value,
            // BasicFutureAttack value, EnergyPastAttack value, EnergyPresentAttack value, EnergyFutureAttack value,
            // Special value, Passive value and added together.

            var stringValue = string.Empty;
            var abilityKeys = new string[] {
                6193.asDecStr(), // BasicPastAttackAbility;
                7572.asDecStr(), // BasicPresentAttackAbility;
                7834.asDecStr(), // BasicFutureAttackAbility;
                6849.asDecStr(), // EnergyPastAttackAbility;
                8164.asDecStr(), // EnergyPresentAttackAbility;
                9973.asDecStr(), // EnergyFutureAttackAbility;
                6235.asDecStr(), // SpecialAbility;
                6151.asDecStr()  //PassiveAbility;
            };

            var shardCount = 0;

            for ( var i = 0; i < abilityKeys.Length; i++ ) {
                var key = abilityKeys[i];

                if ( !metaMap.TryGetValue( key, out stringValue ) ) {
                    continue;
                }

                var level = 1;
                if ( int.TryParse( stringValue, out level ) ) {
                    shardCount += level - 1;
                }
            }

            return shardCount;
        }

        #endregion
    }
}
