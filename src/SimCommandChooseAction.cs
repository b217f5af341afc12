/*
 * Applies an agent's chosen action. It sets the requested enemy and ally targets when they are
 * alive, and falls back to the weakest living enemy if neither was set. It then assigns the
 * action, makes the agent its faction challenger's current agent, and posts an ActionChosen event
 * carrying the action id.
 */
using Lornetro;
using GARLETOR;

public class SimCommandChooseAction : SimCommand, ISimCommandExternal
{
    public int actionId;
    /// <summary>
    /// A negative target id means none, and allyId defaults to -1.
    /// </summary>
    public int allyTargetId;
    public int enemyTargetId;

    public SimCommandChooseAction() : base((ushort)SimCommandTypes.ChooseAction)
    {
    }

    /// <summary>
    /// The constructor takes the enemy target before the action id, and Clone passes its fields
    /// back in that same order.
    /// </summary>
    public SimCommandChooseAction(int sourceId, int targetId, int actionId, int allyId = -1) : base((ushort)SimCommandTypes.ChooseAction, sourceId)
    {
        version = 1;
        this.actionId = actionId;
        allyTargetId = allyId;
        enemyTargetId = targetId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandChooseAction(sourceId, enemyTargetId, actionId, allyTargetId);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;
        SimPlayerAgent agent = blackSimManager.GetAgentByID(sourceId);
        bool isTargetSet = false;

        // Dead or missing targets are skipped without error and do not count as set.
        if (enemyTargetId >= 0)
        {
            SimPlayerAgent enemyTarget = blackSimManager.GetAgentByID(enemyTargetId);
            if(enemyTarget != null && enemyTarget.isAlive)
            {
                agent.targetManager.SetEnemyTarget(enemyTarget);
                isTargetSet = true;
            }
        }

        if (allyTargetId >= 0)
        {
            SimPlayerAgent allyTarget = blackSimManager.GetAgentByID(allyTargetId);
            if (allyTarget != null && allyTarget.isAlive)
            {
                agent.targetManager.SetAllyTarget(allyTarget);
                isTargetSet = true;
            }
        }

        if (isTargetSet == false)
        {
            // The fallback scans the GetLivingCharactersOfOtherFaction list and keeps the lowest
            // current health. The comparison is strict, so the first of equal values wins: health
            // 50, 20, 20 picks the first 20. With no candidates, no target is set.
            var targets = blackSimManager.GetLivingCharactersOfOtherFaction(agent.faction, false, true);
            var highestHp = int.MaxValue;
            SimPlayerAgent highestHpAgent = null;
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].CurrentHealthPoints < highestHp)
                {
                    highestHpAgent = targets[i];
                    highestHp = targets[i].CurrentHealthPoints;
                }
            }
            if (highestHpAgent != null)
            {
                agent.targetManager.SetEnemyTarget(highestHpAgent);
            }
        }

        agent.AssignAction(blackSimManager, actionId);

        SimPlayerChallenger challenger = blackSimManager.GetPlayerChallengerByFaction(agent.faction, false);
        challenger.SetCurrentAgent(agent);

        SimEvent actionChosenEvent = new BlackSimEvent(BlackSimEvent.Type.ActionChosen, simManager.GetObjectByID(sourceId), null, actionId);
        simManager.AddSimEvent(actionChosenEvent);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);

		// Field order here must match Load: action, ally target, enemy target.
		bw.Write(actionId);
		bw.Write(allyTargetId);
		bw.Write(enemyTargetId);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);

		actionId = br.ReadInt32();
		allyTargetId = br.ReadInt32();
		enemyTargetId = br.ReadInt32();
	}
}
