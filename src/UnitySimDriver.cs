using GARLETOR;

/// <summary>
/// Ticks the sim when its synchro ticks, and again when the visuals of the last tick have played.
/// </summary>
public class UnitySimDriver
{
    private readonly SimManager simManager;
    private readonly ISimSynchro simSynchro;

    public int TickCount { get; private set; }

    public UnitySimDriver(SimManager simManager, ISimSynchro simSynchro)
    {
        this.simManager = simManager;
        this.simSynchro = simSynchro;
        simSynchro.OnTick += OnSynchroTick;
    }

    private void OnSynchroTick()
    {
        TickCount++;
        simManager.Tick();
    }

    public void OnTickEnd()
    {
        simSynchro.InduceTick();
    }

    public void Dispose()
    {
        simSynchro.OnTick -= OnSynchroTick;
    }
}
