namespace Lornetro
{
    // An effect whose values a battle line may tune.
    public interface ITunableEffect
    {
        void ApplyTuningData(ISimEffectTuningProvider provider);
    }
}
