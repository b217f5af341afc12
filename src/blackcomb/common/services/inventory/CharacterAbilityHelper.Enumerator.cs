using common.x.tinyjson;
using common.x.tinyjson.types;
using System;
using System.Collections;
using System.Collections.Generic;

namespace blackcomb.common.services.inventory
{
    public sealed partial class CharacterAbilityHelper
    {
        /// <summary>
        /// This struct represents the percentage by which an ability
        /// would be improved on the ability's 4 points fixed set of possible values
        /// of a character cards ability
        /// </summary>
        public partial struct LevelValues
        {
            public override string ToString()
            {
                return string.Format("{0} [Index:{1}]{2} (remaining: {3}, {4})", AbilityDefinition, Index, CurrentLevel, Remaining, Unlocked?"open":"locked");
            }
        }

        public IEnumerable<LevelValues> GetEnumerator()
        {
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].Flag)
                {
                    yield return levels[i];
                }
            }
        }
    }
}
