/*
 * Advances one challenger to the next wave. It increments the active state's wave counter, clears
 * that challenger's agents, then calls StartNextWave with the same index, so the counter is
 * already updated when StartNextWave is called.
 */
using Lornetro;
using GARLETOR;

public class SimCommandNextWave : SimCommand
{
    public int pcId;

    public SimCommandNextWave(int sourceId, int pcId) : base((ushort)SimCommandTypes.NextWave, sourceId)
    {
        version = 1;
        this.pcId = pcId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandNextWave(sourceId, pcId);
    }

    public override void Run(SimManager simManager)
    {
        ((BlackSimManager)simManager).ActiveState.currentWave++;
        SimPlayerChallenger pc = ((BlackSimManager)simManager).ActiveState.matchReferee.playerChallengers[pcId];
		pc.ClearAgents();

        BlackSimManager blackSimManager = simManager as BlackSimManager;
        if (blackSimManager != null)
        {
            blackSimManager.StartNextWave(pcId);   
        }
    }
}
