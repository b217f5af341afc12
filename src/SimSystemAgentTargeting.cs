/*
 * Resolves a targeting method name into the list of agent object ids an event behaviour should
 * affect. GetTargetsByTargetMethod switches on the EffectTargetingMethods constants and calls one
 * private resolver. That resolver reads the instance's selfId, sourceId and stored target ids and
 * looks up challengers and agents through BlackSimManager; random methods draw one id through
 * GetRandomId from simManager.Rng. Unknown names and random picks with no candidate give an empty
 * list. TargetAlly, TargetEnemy, TargetAffected and TargetSource always return exactly one
 * unchecked id, and HasMethodTag separately sorts method names into Self and Other groups.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Lornetro;

public class SimSystemAgentTargeting
{
    /// <summary>
    /// Each value equals its constant's name, and matching in the switches below is exact and
    /// case-sensitive.
    /// </summary>
    public static class EffectTargetingMethods
    {
        public const string TargetAlly = "TargetAlly";
        public const string TargetSource = "TargetSource";
        public const string TargetEnemy = "TargetEnemy";
        public const string TargetAllEnemies = "TargetAllEnemies";
        public const string TargetAllEnemiesPlusDead = "TargetAllEnemiesPlusDead";
        public const string TargetAllAllies = "TargetAllAllies";
        public const string TargetAllAlliesPlusDead = "TargetAllAlliesPlusDead";
        public const string TargetRandomAllie = "TargetRandomAllie";
        public const string TargetRandomDeadAllie = "TargetRandomDeadAllie";
        public const string TargetRandomEnemy = "TargetRandomEnemy";
        public const string TargetAffected = "TargetAffected";
        public const string TargetOnlyAlliesNotSelf = "TargetOnlyAlliesNotSelf";
        public const string TargetAllyNotSelf = "TargetAllyNotSelf";
        public const string TargetRandomAllyNotSelf = "TargetRandomAllyNotSelf";
    }

    public static class TargetingMethodTags
    {
        public const string Self = "Self";
        public const string Other = "Other";
    }

    // determine if a targeting method has a given tag
    public static bool HasMethodTag(string targetingMethod, string tag)
    {
        // Self covers methods resolved from the source side or the affected agent itself; Other
        // covers the enemy methods plus TargetAllyNotSelf and TargetRandomAllyNotSelf. No method
        // is in both, and an unknown tag or method returns false.
        if(tag == TargetingMethodTags.Self)
        {
            switch(targetingMethod)
            {
                case EffectTargetingMethods.TargetAffected:
                case EffectTargetingMethods.TargetSource:
                case EffectTargetingMethods.TargetAlly:
                case EffectTargetingMethods.TargetAllAllies:
                case EffectTargetingMethods.TargetAllAlliesPlusDead:
                case EffectTargetingMethods.TargetOnlyAlliesNotSelf:
                case EffectTargetingMethods.TargetRandomAllie:
                case EffectTargetingMethods.TargetRandomDeadAllie:
                    return true;
            }
        }

        if(tag == TargetingMethodTags.Other)
        {
            switch(targetingMethod)
            {
                case EffectTargetingMethods.TargetEnemy:
                case EffectTargetingMethods.TargetAllEnemies:
                case EffectTargetingMethods.TargetAllEnemiesPlusDead:
                case EffectTargetingMethods.TargetRandomEnemy:
                case EffectTargetingMethods.TargetAllyNotSelf:
                case EffectTargetingMethods.TargetRandomAllyNotSelf:
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A null or unrecognised method matches no case and falls through to an empty list.
    /// </summary>
    public static List<int> GetTargetsByTargetMethod(BlackSimManager simManager, EventBehaviourInstance ebInstance, string targetingMethod)
    {
        switch (targetingMethod)
        {
            case EffectTargetingMethods.TargetAlly:
                return TargetAlly(simManager, ebInstance);
            case EffectTargetingMethods.TargetEnemy:
                return TargetEnemy(simManager, ebInstance);
            case EffectTargetingMethods.TargetRandomEnemy:
                return TargetRandomEnemy(simManager, ebInstance);
            case EffectTargetingMethods.TargetAllEnemies:
                return TargetAllEnemies(simManager, ebInstance);
            case EffectTargetingMethods.TargetAllEnemiesPlusDead:
                return TargetAllEnemiesPlusDead(simManager, ebInstance);
            case EffectTargetingMethods.TargetAllAllies:
                return TargetAllAllies(simManager, ebInstance);
            case EffectTargetingMethods.TargetAllAlliesPlusDead:
                return TargetAllAlliesPlusDead(simManager, ebInstance);
            case EffectTargetingMethods.TargetOnlyAlliesNotSelf:
                return TargetOnlyAlliesNotSelf(simManager, ebInstance);
            case EffectTargetingMethods.TargetAffected:
                return TargetAffected(simManager, ebInstance);
            case EffectTargetingMethods.TargetRandomAllie:
                return TargetRandomAllie(simManager, ebInstance);
            case EffectTargetingMethods.TargetRandomDeadAllie:
                return TargetRandomDeadAllie(simManager, ebInstance);
            case EffectTargetingMethods.TargetSource:
                return TargetSource(simManager, ebInstance);
            case EffectTargetingMethods.TargetAllyNotSelf:
                return TargetAllyNotSelf(simManager, ebInstance);
            case EffectTargetingMethods.TargetRandomAllyNotSelf:
                return TargetRandomAllyNotSelf(simManager, ebInstance);
        }
        return new List<int>(0);
    }

    /// <summary>
    /// Uses the source agent's stored ally id as is, so the list holds -1 when that agent has no
    /// ally target, and dead or hidden allies are not filtered.
    /// </summary>
    private static List<int> TargetAlly(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        return new List<int>() {
            simManager.GetAgentByID(ebInstance.sourceId).targetManager.currentAllyTargetId
        };
    }

    private static List<int> TargetAffected(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        return new List<int>() {
            ebInstance.selfId
        };
    }

    /// <summary>
    /// Returns sourceId as is, with no visibility or alive check.
    /// </summary>
    private static List<int> TargetSource(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        return new List<int>() {
            ebInstance.sourceId
        };
    }

    private static List<int> TargetEnemy(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        return new List<int>() {
            GetEnemyId(simManager, ebInstance)
        };
    }

    private static List<int> TargetAllEnemies(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        List<int> possibleTargets = new List<int>();
        // Enemies are taken relative to the affected agent's challenger (selfId), whereas the ally
        // resolvers below start from sourceId.
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.selfId);
        SimPlayerChallenger otherChallenger = simManager.ActiveState.GetChallengerForFaction(ebInstanceChallenger.faction, true);

        foreach (SimPlayerAgent agent in otherChallenger.playerAgents)
        {
            // Only visible, alive agents count, so the list is empty when every opponent is dead
            // or hidden.
            if (agent.isVisible && agent.isAlive)
                possibleTargets.Add(agent.GetObjectId());
        }

        return possibleTargets;
    }

    private static List<int> TargetAllEnemiesPlusDead(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        List<int> possibleTargets = new List<int>();
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.selfId);
        SimPlayerChallenger otherChallenger = simManager.ActiveState.GetChallengerForFaction(ebInstanceChallenger.faction, true);

        foreach (SimPlayerAgent agent in otherChallenger.playerAgents)
        {
            // Dead agents are kept here, but hidden ones are still left out.
            if (agent.isVisible)
                possibleTargets.Add(agent.GetObjectId());
        }

        return possibleTargets;
    }

    private static List<int> TargetAllAllies(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        List<int> possibleTargets = new List<int>();
        // Allies are the agents of the source agent's challenger, which may differ from the
        // affected agent's side.
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.sourceId);

        foreach (SimPlayerAgent agent in ebInstanceChallenger.playerAgents)
        {
            if (agent.isVisible && agent.isAlive)
                possibleTargets.Add(agent.GetObjectId());
        }

        return possibleTargets;
    }

    private static List<int> TargetAllAlliesPlusDead(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        List<int> possibleTargets = new List<int>();
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.sourceId);

        foreach (SimPlayerAgent agent in ebInstanceChallenger.playerAgents)
        {
            if (agent.isVisible)
                possibleTargets.Add(agent.GetObjectId());
        }

        return possibleTargets;
    }

    private static List<int> TargetOnlyAlliesNotSelf(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        List<int> possibleTargets = new List<int>();
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.sourceId);

        foreach (SimPlayerAgent agent in ebInstanceChallenger.playerAgents)
        {
            int id = agent.GetObjectId();
            // Excludes only the affected agent and applies no alive check, so dead visible allies
            // are included. Example: source challenger agents 4, 5 and 6 all visible and selfId 5
            // give [4, 6].
            if (agent.isVisible && (id != ebInstance.selfId))
                possibleTargets.Add(id);
        }

        return possibleTargets;
    }

    private static List<int> TargetRandomAllie(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.sourceId);

        // Alive candidates only; a -1 from GetRandomId becomes an empty list.
        int foundId = GetRandomId(simManager, ebInstanceChallenger.playerAgents, true, false);
        if(foundId < 0)
        {
            return new List<int>(0);
        }
        else
        {
            return new List<int>() {foundId};
        }
    }

    private static List<int> TargetRandomDeadAllie(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.sourceId);

        // Dead candidates only, still limited to visible agents.
        int foundId = GetRandomId(simManager, ebInstanceChallenger.playerAgents, false, true);
        if (foundId < 0)
        {
            return new List<int>(0);
        }
        else
        {
            return new List<int>() { foundId };
        }
    }

    private static List<int> TargetRandomEnemy(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        // Like TargetAllEnemies, the enemy side is found from the affected agent, not the source.
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.selfId);
        SimPlayerChallenger otherChallenger = simManager.ActiveState.GetChallengerForFaction(ebInstanceChallenger.faction, true);

        int foundId = GetRandomId(simManager, otherChallenger.playerAgents, true, false);
        if (foundId < 0)
        {
            return new List<int>(0);
        }
        else
        {
            return new List<int>() { foundId };
        }
    }


    private static List<int> TargetAllyNotSelf(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        // Capacity 1 since at most one id is returned.
        List<int> targetList = new List<int>(1);
        // Reads the affected agent's own ally target, unlike TargetAlly, which reads the source
        // agent's.
        int found = simManager.GetAgentByID(ebInstance.selfId).targetManager.currentAllyTargetId;
        SimPlayerAgent agent = simManager.GetAgentByID(found);

        // Short-circuit order matters: agent is dereferenced only after found is known to be
        // non-negative and not the affected agent itself; a dead target gives an empty list.
        if((found < 0) || found == ebInstance.selfId || !agent.isAlive)
        {
            return targetList;
        }
        targetList.Add(found);

        return targetList;
    }

    private static List<int> TargetRandomAllyNotSelf(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        SimPlayerChallenger ebInstanceChallenger = simManager.GetPlayerChallengerByAgentId(ebInstance.sourceId);
        // Passing selfId as ignoreId removes the affected agent from the candidates.
        int foundId = GetRandomId(simManager, ebInstanceChallenger.playerAgents, true, false, ebInstance.selfId);
        if (foundId < 0)
        {
            return new List<int>(0);
        }
        else
        {
            return new List<int>() { foundId };
        }
    }

    /// <summary>
    /// Candidates are visible agents that are dead when pickDead is set or alive when pickAlive is
    /// set, so both flags true accepts any visible agent; the default ignoreId of -1 removes only
    /// an agent whose id is -1. Example: ids 2 alive, 3 dead and 7 alive but hidden, with pickAlive
    /// only, give candidates [2], so 2 is returned. No candidates returns -1, which every caller
    /// checks with &lt; 0.
    /// </summary>
    private static int GetRandomId(BlackSimManager bSimManager, List<SimPlayerAgent> possibleAgents, bool pickAlive, bool pickDead, int ignoreId = -1)
    {
        List<int> possibleIds = new List<int>();
        for (int i = 0; i < possibleAgents.Count; i++)
        {
            if (possibleAgents[i].isVisible &&
                ((pickDead && possibleAgents[i].isDead) || (pickAlive && possibleAgents[i].isAlive)))
            {
                if (possibleAgents[i].GetObjectId() != ignoreId)
                    possibleIds.Add(possibleAgents[i].GetObjectId());
            }
        }

        // Returning before the draw means an empty candidate set consumes no value from Rng.
        if (possibleIds.Count < 1)
            return -1;

        int foundId = possibleIds[bSimManager.Rng.Next(0, possibleIds.Count)];
        return foundId;
    }

    /// <summary>
    /// When both ids are non-negative, returns selfTargetId if the agents for selfId and sourceId
    /// share a faction, otherwise sourceTargetId. When either id is negative, it compares the ids
    /// instead, and equal ids give selfTargetId. Example: selfId -1 and sourceId 3 give
    /// sourceTargetId.
    /// </summary>
    private static int GetEnemyId(BlackSimManager simManager, EventBehaviourInstance ebInstance)
    {
        if (ebInstance.selfId > -1 && ebInstance.sourceId > -1)
        {
            SimPlayerAgent sourceAgent = simManager.GetAgentByID(ebInstance.selfId);
            SimPlayerAgent affectedAgent = simManager.GetAgentByID(ebInstance.sourceId);
            return (sourceAgent.faction == affectedAgent.faction) ? ebInstance.selfTargetId : ebInstance.sourceTargetId;
        }
        else
        {
            return (ebInstance.selfId == ebInstance.sourceId) ? ebInstance.selfTargetId : ebInstance.sourceTargetId;
        }
    }
}
