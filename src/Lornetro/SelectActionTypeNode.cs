/*
 * Assigns a random action that matches an event AI type within an AI rating range, optionally
 * limited to attacks that carry a targeting-method tag. All possible action ids are shuffled with
 * the shared Rng and scanned in that order. The first id that is cached, matches type and rating,
 * is affordable and passes the tag restriction is assigned. With useBB the type and both rating
 * bounds come from the blackboard.
 */
using SimUtil;
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectActionTypeNode : SimAgentNode
    {
        [StringDropDown(typeof(SimEventAIType))]
        public string eventAiType;
        public bool exactMatch;
        public int minAiRating;
        public int maxAiRating;
        public bool restrictByTargetMethod;
        [StringDropDown(typeof(SimSystemAgentTargeting.TargetingMethodTags))]
        public string targetMethodTag;
        public bool useBB;

        public BTree.BlackboardKey bbEventAiType = new BTree.BlackboardKey("$EventAiType");
        public BTree.BlackboardKey bbMinAiRating = new BTree.BlackboardKey("$MinAiRating");
        public BTree.BlackboardKey bbMaxAiRating = new BTree.BlackboardKey("$MaxAiRating");

        public SelectActionTypeNode() { }

        public SelectActionTypeNode(SelectActionTypeNode node) : base(node)
        {
            bbEventAiType = new BTree.BlackboardKey("$EventAiType");
            bbMinAiRating = new BTree.BlackboardKey("$MinAiRating");
            bbMaxAiRating = new BTree.BlackboardKey("$MaxAiRating");
            eventAiType = node.eventAiType;
            exactMatch = node.exactMatch;
            minAiRating = node.minAiRating;
            maxAiRating = node.maxAiRating;
            restrictByTargetMethod = node.restrictByTargetMethod;
            targetMethodTag = node.targetMethodTag;
            useBB = node.useBB;
            bbEventAiType = node.bbEventAiType.Clone();
            bbMinAiRating = node.bbMinAiRating.Clone();
            bbMaxAiRating = node.bbMaxAiRating.Clone();
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            List<int> possibleActions = simAgent.GetPossibleActionIds();
            if (useBB)
            {
                // These reads overwrite the node's own fields, so the blackboard values remain on
                // the node after the tick.
                eventAiType = behaviourTree.GetBlackboardValue<string>(bbEventAiType);
                minAiRating = behaviourTree.GetBlackboardValue<int>(bbMinAiRating);
                maxAiRating = behaviourTree.GetBlackboardValue<int>(bbMaxAiRating);
            }
            // sys_rng_call: COMMON__SelectActionTypeNode - random select aggressive action to use
            SimUtils.ShuffleList<int>(simManager.Rng, possibleActions);
            // Scanning in shuffled order makes the pick random among all qualifying actions rather
            // than the first in data order.
            for (int i = 0; i < possibleActions.Count; i++)
            {
                SimActionBehaviour action;
                simAgent.abilityCache.TryGetValue(possibleActions[i], out action);
                // Affordability is checked before the targeting restriction, and the rating bounds
                // are handed to IsEventAiType as they stand.
                if (action != null && action.IsEventAiType(eventAiType, minAiRating, maxAiRating, exactMatch) && simAgent.CanAffordAction(simManager, action))
                {
                    // Only SimAttackEffectBehaviour actions are tested against targetMethodTag,
                    // and any other action passes the restriction; an attack lacking the tag is
                    // skipped with continue, and the scan moves on to the next shuffled id.
                    if (restrictByTargetMethod)
                    {
                        SimAttackEffectBehaviour attack = action as SimAttackEffectBehaviour;
                        if (attack != null)
                        {
                            if (!attack.HasTargetingMethodTag(targetMethodTag))
                                continue;
                        }
                    }
                    simAgent.AssignAction(simManager, action);
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionTypeNode(this);
        }
    }
}
