/*
 * Sets an agent's target from a chosen id and posts an AgentTargeted event for the source agent.
 */
using Lornetro;
using GARLETOR;

public class SimCommandSelectTarget : SimCommand, ISimCommandExternal
{
    public int targetId;

    public SimCommandSelectTarget() : base((ushort)SimCommandTypes.SelectTarget)
    {

    }

    public SimCommandSelectTarget(int sourceId, int targetId) : base((ushort)SimCommandTypes.SelectTarget, sourceId)
    {
        version = 1;
        this.targetId = targetId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandSelectTarget(sourceId, targetId);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;
        var self = blackSimManager.GetAgentByID(sourceId);
        // Both ids must resolve to agents, because the faction comparison dereferences each one.
        var target = blackSimManager.GetAgentByID(targetId);

        // A target of another faction becomes the enemy target and one of the same faction becomes
        // the ally target, so one command serves both.
        if (target.faction != self.faction)
        {
            self.targetManager.SetEnemyTarget(target);
        }
        else
        {
            self.targetManager.SetAllyTarget(target);
        }

        var simEvent = new SimEvent(SimEvent.Type.AgentTargeted, simManager.GetObjectByID(sourceId), null);
        simManager.AddSimEvent(simEvent);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);
		// targetId follows the base data as an Int32, and Load reads it back in the same position.
		bw.Write(targetId);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);
		targetId = br.ReadInt32();
	}
}
