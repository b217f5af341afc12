/*
 * Holds arithmetic for fragments: a gold cost, a quantity check and a conversion amount.
 */
namespace blackcomb.common.services.inventory {
    using Lornetro;
    using System;

    public static class FragmentsHelper {
        #region Methods

        public static int CalculateRequiredGold( int lootValue, float goldRatio ) {
            return (int)goldRatio * lootValue;
        }

        public static bool ValidateQuantity( long expectedQuantity, long quantity ) {
            // An expected quantity of 0 means no minimum, so any quantity passes.
            return expectedQuantity == 0 || quantity >= expectedQuantity;
        }

        public static int CalculateConversionQuantity( SimFragmentDefinition definition, long quantity ) {
            if ( definition.convertPercent <= 0 || quantity <= 0 ) {
                return 0;
            }

            // Example: convertPercent 25 and quantity 7 give 1.75, which is floored to 1.
            return (int)Math.Floor( definition.convertPercent / 100f * quantity );
        }

    #endregion
    }
}
