/*
 * Compares SimAbilityIndex values with == and hashes each one as its int cast, so equal values
 * always share a hash. The static constructor builds one shared Instance.
 */
namespace Lornetro
{
    public sealed partial class SimAbilityIndexComparer
    {
        public SimAbilityIndexComparer()
        {
        }

        public bool Equals(SimAbilityIndex x, SimAbilityIndex y)
        {
            return x == y;
        }

        public int GetHashCode(SimAbilityIndex obj)
        {
            return (int)obj;
        }

        static SimAbilityIndexComparer()
        {
            Instance = new SimAbilityIndexComparer();
        }
    }
}
