using Lornetro;

// A visual agent's battle side as the interaction effects read it: the unit it is and the skill it fires.
public class AgentBattleData
{
    private readonly SimPlayerAgent agent;

    public AgentBattleData(SimPlayerAgent agent)
    {
        this.agent = agent;
    }

    public int baseUnit
    {
        get { return agent.primaryCharacterDefinition != null ? agent.primaryCharacterDefinition.unitNumber : 0; }
    }

    public AgentBattleData CurrentState
    {
        get { return this; }
    }

    // The action the agent is firing, -1 when none.
    public int FireSkillActionID
    {
        get { return agent.behaviourComponent != null && agent.currentAction != null ? agent.currentAction.instanceId : -1; }
    }
}
