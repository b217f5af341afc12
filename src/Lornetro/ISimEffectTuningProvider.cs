namespace Lornetro
{
    // Named tuning values of an effect for one battle line.
    public interface ISimEffectTuningProvider
    {
        void Load();

        string Get(string key);
    }
}
