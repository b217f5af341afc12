/*
 * Passive that shields allies: when a hit would leave an allied agent at or below a set share of
 * its max HP, the owner takes the damage and the ally's change is cancelled. OnEventTrigger does
 * the check on one configured trigger type, excluding one affinity, and Validate keeps the
 * threshold in 0–100.
 */
using Lornetro;
using GARLETOR;
using System.Xml.Serialization;
using online.common.services.photon;

[System.Serializable]
public class SimAllyBlockBehaviour : SimPassiveBehaviour
{
    /// <summary>
    /// Percent of the ally's maxHP at or below which the block fires; Validate clamps it to 0–100
    /// and the copy constructor carries it over.
    /// </summary>
    public int triggerHealthPercent;

    [System.Obsolete(
        "Last location in behaviour asset to use fpInt32 on May24th. Due to parser incompatibility.", true)]
    public fpInt32_Serializable triggerHealth = new fpInt32_Serializable();

    public SimAllyBlockBehaviour() : base() { }

    public SimAllyBlockBehaviour(SimAllyBlockBehaviour copyFrom) : base(copyFrom)
    {
        triggerHealthPercent = copyFrom.triggerHealthPercent;
    }

    public override SimEventBehaviour Clone()
    {
        return new SimAllyBlockBehaviour(this);
    }
    
    public override void OnInvoke(BlackSimManager simManager)
    {
        base.OnInvoke(simManager);
    }

    public override void OnExpire(BlackSimManager simManager)
    {
        base.OnExpire(simManager);
    }

    public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, 
                                                          SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue,
                                                          ref string dmgMagnitude, string extraParam = "")
    {
        SimPlayerAgent selfAgent = simManager.GetAgentByID(instance.selfId);
        // Reacts only to one configured trigger type, and only when the effect's affinity differs
        // from one configured value; every other event continues untouched.
        if(triggerType == AuthenticatePhotonClientResponse.StopAllConnections("ᓣᓈᓅᓃᓋᓢᓌᓏᓃᓋᓤᓁᓍᓁᓇᓅ", 5280) && effectVar.damageAffinityType != AuthenticatePhotonClientResponse.StopAllConnections("᪙᪽᪸ᪿ᪶᪴᪰", 6865))
        {
            // Combined change the ally is about to take, original plus any earlier adjustment;
            // negative means damage.
            int oldValuesTotal = (originalValue + adjustedValue).ToInt();
            // Only teammates other than the owner are shielded, and a dead owner cannot block.
            if (sourceAgent.faction != selfAgent.faction || sourceAgent ==  selfAgent || !selfAgent.isAlive)
                return SimEventTriggerResults.Continue;

            // Example: triggerHealthPercent 30 and maxHP 1000 give a threshold of 300; an ally at
            // 400 HP taking -100 with a -50 adjustment would drop to 250, which is at or below 300
            // and negative, so the block fires.
            if (sourceAgent.CurrentHealthPoints + oldValuesTotal <= triggerHealthPercent * sourceAgent.maxHP / 100 && oldValuesTotal < 0)
            {
                // Makes original plus adjusted sum to zero, so the ally loses nothing from this
                // hit.
                adjustedValue = -originalValue;
                // The owner absorbs the full combined amount, with the ally passed as the other
                // party and the same affinity.
                selfAgent.AdjustHealthPoint(simManager, this, sourceAgent, 
                    effectVar.damageAffinityType, 
                    oldValuesTotal, 
                    AuthenticatePhotonClientResponse.StopAllConnections("℥℃ℐ℟ℂ℗℔℃", 8561),
                    false);

                simManager.AddSimEvent(new BlackSimEvent(BlackSimEvent.Type.BehaviourHadEffect, null, selfAgent, id));
                ShowKicker(simManager, kickerText, true, sourceAgent);
                // StopProcessing tells the caller that this hit has been handled, after the event
                // and kicker have been raised.
                return SimEventTriggerResults.StopProcessing;
            }
        }

        return SimEventTriggerResults.Continue;
    }

    public override bool Validate()
    {
        triggerHealthPercent = SimBaseStatUtils.Clamp(triggerHealthPercent, 0, 100);
        return base.Validate();
    }
}
