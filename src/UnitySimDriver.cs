using GARLETOR;

/// <summary>
/// Ticks the sim when its synchro ticks, and again when the visuals of the last tick have played.
/// </summary>
public class UnitySimDriver
{
    private readonly SimManager simManager;
    private readonly ISimSynchro simSynchro;

    public UnitySimDriver(SimManager simManager, ISimSynchro simSynchro)
    {
        this.simManager = simManager;
        this.simSynchro = simSynchro;
        simSynchro.OnTick += OnSynchroTick;
    }

    private void OnSynchroTick()
    {
        simManager.Tick();
    }

    public void OnTickEnd()
    {
        simSynchro.InduceTick();
    }
}
