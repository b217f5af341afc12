/*
 * Random-number source with plain, bounded and double draws, plus Reset.
 */
namespace blackcomb.common.random
{
    public interface IRandomNumberProvider
    {
        int Next();

        int Next(int maxValue);

        double NextDouble();

        void Reset();
    }
}
