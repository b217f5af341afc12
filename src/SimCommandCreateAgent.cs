/*
 * Adds a prepared SimObject to the simulation when run. The class has no Save or Load override of
 * its own.
 */
using Lornetro;
using GARLETOR;

public class SimCommandCreateAgent : SimCommand
{
    public SimObject simPlayerAgent;

    public SimCommandCreateAgent(int sourceId, SimObject simPlayerAgent) : base((ushort)SimCommandTypes.CreateAgent, sourceId)
    {
        version = 1;
        this.simPlayerAgent = simPlayerAgent;
    }

    protected override SimCommand Clone()
    {
        // Clone passes the same object reference, so the original and the clone add the same
        // instance.
        return new SimCommandCreateAgent(sourceId, simPlayerAgent);
    }

    public override void Run(SimManager simManager)
    {
        simManager.AddObject(simPlayerAgent);
    }
}
