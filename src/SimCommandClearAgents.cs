/*
 * Removes every agent of one player challenger, chosen by index pcId in the referee's list, from
 * the simulation, then empties that challenger's agent list.
 */
using Lornetro;
using GARLETOR;

public class SimCommandClearAgents : SimCommand
{
    public int pcId;

    public SimCommandClearAgents(int sourceId, int pcId) : base((ushort)SimCommandTypes.ClearAgents, sourceId)
    {
        version = 1;
        this.pcId = pcId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandClearAgents(sourceId, pcId);
    }

    public override void Run(SimManager simManager)
    {
        SimPlayerChallenger pc = ((BlackSimManager)simManager).ActiveState.matchReferee.playerChallengers[pcId];

        foreach (var agent in pc.playerAgents)
        {
            // eliminate all the agents so the passives and effects go away
            simManager.RemoveObject(agent);
        }
        // The list is emptied only after each agent has gone through RemoveObject.
        pc.playerAgents.Clear();
    }
}
