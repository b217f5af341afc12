/*
 * Exposes one shared ability index equality comparer through the Instance field.
 */
using System.Collections.Generic;

namespace Lornetro
{
    public sealed partial class SimAbilityIndexComparer : IEqualityComparer<SimAbilityIndex>
    {
        public static readonly SimAbilityIndexComparer Instance;
    }
}
