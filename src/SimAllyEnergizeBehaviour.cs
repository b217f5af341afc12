/*
 * Passive that grants its owner extra energy on invoke and again on each update, gated by the
 * simulation's single-target-effect bookkeeping. ApplyEnergy checks every agent of the owner's
 * challenger before granting anything and afterwards records the use on the owner.
 */
using Lornetro;
using GARLETOR;

[System.Serializable]
public class SimAllyEnergizeBehaviour : SimPassiveBehaviour
{
    /// <summary>
    /// Energy added per grant; Validate clamps negatives up to 0.
    /// </summary>
    public int additionalEnergy;

    public SimAllyEnergizeBehaviour() : base() { }

    public SimAllyEnergizeBehaviour(SimAllyEnergizeBehaviour copyFrom) : base(copyFrom)
    {
        additionalEnergy = copyFrom.additionalEnergy;
    }

    public override SimEventBehaviour Clone()
    {
        return new SimAllyEnergizeBehaviour(this);
    }
    
    public override void OnInvoke(BlackSimManager simManager)
    {
        // Energy is applied before the base invoke logic runs.
        ApplyEnergy(simManager);
        base.OnInvoke(simManager);
    }

    public override SimEventState OnUpdate(BlackSimManager simManager)
    {
        // Also tried every update; the single-target check in ApplyEnergy decides whether anything
        // is granted.
        ApplyEnergy(simManager);
        return base.OnUpdate(simManager);
    }

    public override void OnExpire(BlackSimManager simManager)
    {
        base.OnExpire(simManager);
    }

    public override bool Validate()
    {
        additionalEnergy = SimUtils.Clamp(additionalEnergy, 0, int.MaxValue);
        return base.Validate();
    }


    // Above is base functionality, below is specific functionality for this passive
    private void ApplyEnergy(BlackSimManager simManager)
    {
        // Looks up the owner and the challenger that owns its faction; both lookups must succeed
        // or the member accesses below throw.
        SimPlayerAgent selfAgent = simManager.GetAgentByID(instance.selfId);
        SimPlayerChallenger agentChallenger = simManager.GetPlayerChallengerByFaction(selfAgent.faction);

        // One agent in the challenger's list that cannot use the effect with this id blocks the
        // grant for everyone; an empty list allows it.
        bool canApplyEnergyToAllTeammates = true;
        for (int i = 0; i < agentChallenger.playerAgents.Count; ++i)
        {
            if (!agentChallenger.playerAgents[i].CanUseSingleTargetEffect(this.id))
            {
                canApplyEnergyToAllTeammates = false;
                break;
            }
        }

        if (canApplyEnergyToAllTeammates)
        {
            // Source and target are both the owner, so only the owner receives additionalEnergy.
            SimBaseStatUtils.ApplyEnergy(simManager, instance.selfId, instance.selfId, (fpInt32)GlobalVars.InteractionOK, additionalEnergy);
            // Records the use on the owner so that, if the owner is in the checked list, later
            // OnInvoke or OnUpdate calls fail the check above.
            selfAgent.UseSingleTargetEffect(this.id);
        }
    }
}
