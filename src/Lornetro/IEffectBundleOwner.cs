using System.Collections.Generic;

namespace Lornetro
{
    // A behaviour that applies its effects through effect bundles.
    public interface IEffectBundleOwner
    {
        IList<SimEffectBundle> EffectBundles { get; }
    }
}
