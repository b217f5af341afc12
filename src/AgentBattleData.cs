using System;

// A visual agent's battle side as the interaction effects read it: the unit it is and the skill it fires.
public class AgentBattleData
{
    private readonly Func<int> fireSkillActionId;

    public AgentBattleData(int baseUnit, Func<int> fireSkillActionId)
    {
        this.baseUnit = baseUnit;
        this.fireSkillActionId = fireSkillActionId;
    }

    public int baseUnit { get; private set; }

    public AgentBattleData CurrentState
    {
        get { return this; }
    }

    // The action the agent is firing, -1 when none.
    public int FireSkillActionID
    {
        get { return fireSkillActionId(); }
    }
}
