namespace GARLETOR
{
    /// <summary>
    /// The time channels of the TimeKeeper, each with its own time scale.
    /// </summary>
    public enum TimeTypes
    {
        UI,
        VFX,
        Camera,
        Gameplay
    }
}
