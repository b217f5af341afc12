/*
 * Expands loot tables into concrete rewards: each input parameter supplies a root graph node, a
 * drop value, a version and a flag choosing default or alternative quantity. A fresh evaluator is
 * built per call, and nodes are walked recursively: Or picks one weighted edge, And splits the
 * value across edges by weight, and Dup gives every edge the full value. Leaf edges either add to
 * the output's running resource totals, look up an item definition to turn value into a count, or
 * append a fixed item. A step that fails returns false, which unwinds the walk and stops any
 * further parameters.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using UnityEngine;

namespace blackcomb.common.services.loot
{
    /// <summary>
    /// Main business logic class for the Loot Table Evaluator.
    /// Runs the operator logic on a set of LootTables, and returns back a collection of actual items to be rewarded.
    /// </summary>
    public sealed partial class BlackcombLootEvaluator
    {
        /// <summary>
        /// Source of tunable definitions, queried by data category and version in TryGetTunable.
        /// </summary>
        private readonly SimDataManager dataManager;
        /// <summary>
        /// The same generator is handed down every recursive call as rng, so all rolls in one
        /// evaluation share its sequence.
        /// </summary>
        private readonly blackcomb.common.random.IRandomNumberProvider random;

        /// <summary>
        /// Fills TypeDictionary once before any evaluation so TryGetTunable can map generic types
        /// to data categories.
        /// </summary>
        static BlackcombLootEvaluator()
        {
            ResetStaticVariables();
        }

        /// <summary>
        /// Private, so an evaluator only exists for the span of one static Evaluate call.
        /// </summary>
        private BlackcombLootEvaluator(SimDataManager dataManager, blackcomb.common.random.IRandomNumberProvider random)
        {
            this.dataManager = dataManager;
            this.random = random;
        }


        #region Call Methods

        /// <summary>
        /// Starts from a Success output; the result stays Success unless an error is recorded while
        /// walking the tables.
        /// </summary>
        public static LootTableEvaluatorOutput Evaluate(LootTableEvaluatorInput input, SimDataManager dataManager, blackcomb.common.random.IRandomNumberProvider random)
        {
            var lootTableEvaluator = new BlackcombLootEvaluator(dataManager, random);

            var response = new LootTableEvaluatorOutput()
            {
                Result = LootTableEvaluationResult.Success
            };

            return lootTableEvaluator.Evaluate(input, response);
        }

        /// <summary>
        /// Writes into a caller-supplied output, so rewards add to whatever totals and items it
        /// already holds, and its Result is not reset to Success first.
        /// </summary>
        public static void Evaluate(LootTableEvaluatorInput input, LootTableEvaluatorOutput result, SimDataManager dataManager, blackcomb.common.random.IRandomNumberProvider random)
        {
            var lootTableEvaluator = new BlackcombLootEvaluator(dataManager, random);
            lootTableEvaluator.Evaluate(input, result);
        }

        private LootTableEvaluatorOutput Evaluate(LootTableEvaluatorInput req, LootTableEvaluatorOutput response)
        {
            // An empty parameter list returns the response untouched, which the first public
            // overload leaves as Success.
            int numLoots = req.Parameters.Count;
            //if we have a loot Table to evaluate, do so, if not we still have processed the loot packet without error.
            if (numLoots > 0)
            {
                try
                {
                    // Parameters are evaluated in order into the same response, so resource totals
                    // accumulate across them.
                    for (int i = 0; i < numLoots; i++)
                    {
                        SimLootGraphNodeDefinition table = req.Parameters[i].LootTable;
                        // A null table ends the loop; rewards from earlier parameters remain in
                        // the response.
                        if (table != null)
                        {
                            bool result = EvaluateLootTableNode(req.Parameters[i].Value, table, response, random, req.Parameters[i].UseAlternativeQuantity, req.Parameters[i].Version);
                            if (!result)
                            {
                                // False stops all remaining parameters; rewards added before the
                                // failure stay in the response.
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch(Exception e) {
                    // Any exception thrown during the walk becomes a Failure carrying the
                    // exception message, and items and totals added earlier are kept.
                    CreateError(response, LootTableEvaluationResult.Failure, e.Message);
                }
            }

            return response;
        }

        /// <summary>
        /// Always returns false so callers can write return CreateError(...) and record and
        /// propagate the failure in one statement.
        /// </summary>
        private static bool CreateError(LootTableEvaluatorOutput response, LootTableEvaluationResult result, string errorString = "")
        {
            response.Result = result;
            response.ErrorString = errorString;

            return false;
        }

        public static void ResetStaticVariables()
        {
            // Replaces the whole map on each call; TryGetTunable fails with
            // FailureTypeNotSupported for any T not listed here, so a new definition type needs an
            // entry.
            TypeDictionary = new Dictionary<Type, SimDataTypes>()
            {
                { typeof(SimKeyDefinition), SimDataTypes.Keys },
                { typeof(SimEchoDefinition), SimDataTypes.Echoes },
                { typeof(SimRuneDefinition), SimDataTypes.Runes },
                { typeof(SimSoulDefinition), SimDataTypes.Souls },
                { typeof(SimTalismanDefinition), SimDataTypes.Talisman },
                { typeof(SimCharacterDefinition), SimDataTypes.Characters },
                { typeof(SimLootGraphNodeDefinition), SimDataTypes.LootTable },
                { typeof(SimFragmentDefinition), SimDataTypes.Fragments },
            };
        }

        #endregion Call Methods

        #region Core Logic



        /// <summary>
        /// Looks up id in the requested version first and falls back to version 1; for example, id
        /// 40 missing in version 3 is searched in version 1, and only if it is absent there too is
        /// FailureReferenceNotFound recorded. On any failure result is null and false is returned.
        /// </summary>
        private bool TryGetTunable<T>(int id, LootTableEvaluatorOutput response, int version, out T result) where T : SimTunableObject
        {
            result = null;
            SimDataTypes type = SimDataTypes.LootTable;
            // The initial LootTable value is replaced by TryGetValue, so it never decides the
            // lookup.
            if (!TypeDictionary.TryGetValue(typeof(T), out type))
            {
                return CreateError(response, LootTableEvaluationResult.FailureTypeNotSupported,
                    string.Format("LootTable received type unsupported for retrieval {0}", typeof(T).Name));

            }
            
            Dictionary<int, SimTunableObject> objects = dataManager.GetAllTunableObjectsOfType(type, version);
            SimTunableObject simobj = null;
            if (!objects.TryGetValue(id, out simobj))
            {
                // When the version is already 1 there is nothing to fall back to, so the missing
                // id goes straight to the error.
                if (version != 1)
                {
                    objects = dataManager.GetAllTunableObjectsOfType(type, 1);
                    objects.TryGetValue(id, out simobj);
                }
                if (simobj == null)
                {
                    return CreateError(response, LootTableEvaluationResult.FailureReferenceNotFound, string.Format("LootTableEvaluator Tunable with id:{0} was not found for type {1}", id, type));
                }

            }

            // The entry exists but may be of a different class than T; the as cast yields null in
            // that case, which is handled below.
            result = simobj as T;

            if (result == null)
            {

                return CreateError(response, LootTableEvaluationResult.FailureReferenceNotFound, 
                    string.Format("LootTableEvaluator Tunable with id:{0} was found but cannot be cast to the requested type. Actual type = {1}, requestedType = {2}", id, simobj.GetType().Name, typeof(T).Name));

            }
            return true;
        }

        /// <summary>
        /// Dispatches on the node's operator; an unrecognised operator is still accepted when the
        /// node has exactly one edge, which is then evaluated as Dup with the full value.
        /// </summary>
        private bool EvaluateLootTableNode(float value, SimLootGraphNodeDefinition root, LootTableEvaluatorOutput response, blackcomb.common.random.IRandomNumberProvider rng, bool alternative, int version)
        {
            switch (root.Operator)
            {
                case SimLootTableOperator.Or:
                    return Or(value, root, response, rng, alternative, version);
                case SimLootTableOperator.And:
                    return And(value, root, response, rng, alternative, version);
                case SimLootTableOperator.Duplicate:
                    return Dup(value, root, response, rng, alternative, version);
                default:
                    if (root.GetEdges(version).Count == 1)
                    {
                        return Dup(value, root, response, rng, alternative, version);
                    }
                    return CreateError(response, LootTableEvaluationResult.FailureUnrecognisedOperator, string.Format("Loot Table Evaluator received an operator on node of {0}  - {1}", root.Operator, root.id));
            }
        }

        /// <summary>
        /// Adds to one of the response's pre-created resource items rather than appending a new
        /// item, so repeated drops of one resource merge into a single running total. A positive
        /// qtyOverride replaces the value-based count, while zero or negative means the count is
        /// computed from gVar, the worth of one unit. Always returns true.
        /// </summary>
        private bool AwardResourceValue(LootTableEvaluatorOutput.Item item, float value, int qtyOverride, blackcomb.common.random.IRandomNumberProvider rng, bool alternative, int gVar)
        {
            int quantity = 0;
            if (qtyOverride > 0)
            {
                quantity = qtyOverride;
            }
            else
            {
                quantity = CalculateQuantity(value, gVar, rng); //the gVar is the value of the item being awarded, e.g. an XP token has a global variable value that reflects what an item of that type is worth.
            }

            // Routing into AlternativeQuantity keeps default and alternative amounts readable
            // apart; Quantity reports their sum.
            if (alternative)
            {
                item.AlternativeQuantity += quantity;
            }
            else
            {
                item.DefaultQuantity += quantity;
            }

            return true;
        }

        /// <summary>
        /// Resolves a single edge: nested tables recurse with the same version, item types become
        /// new entries in Items, resources add to running totals, and a few types append a fixed
        /// item. A failed nested-table lookup, or a loot type not handled below, returns false.
        /// </summary>
        private bool EvaluateLootTableEdge(float value, SimLootGraphEdgeDefinition edge, LootTableEvaluatorOutput response, blackcomb.common.random.IRandomNumberProvider rng, bool alternative, int version)
        {
            switch (edge.LootType)
            {
                case SimLootType.LootTable:
                    {
                        SimLootGraphNodeDefinition lt;
                        // The node is looked up in the walk's version, with the fallback to
                        // version 1 done inside TryGetTunable.
                        if (TryGetTunable(edge.TypeReferenceID, response, version, out lt))
                        {
                            return EvaluateLootTableNode(value, lt, response, rng, alternative, version);
                        }
                        break;
                    }
                case SimLootType.Character:                
                    return AwardReferenceType<SimCharacterDefinition>(value, edge, response, rng, alternative);                    

                case SimLootType.Rune:                    
                    return AwardReferenceType<SimRuneDefinition>(value, edge, response, rng, alternative);                    
                    
                case SimLootType.Soul:                    
                    return AwardReferenceType<SimSoulDefinition>(value, edge, response, rng, alternative);                    
                
                case SimLootType.Echo:                    
                    return AwardReferenceType<SimEchoDefinition>(value, edge, response, rng, alternative);
                    
                case SimLootType.Key:                    
                    return AwardReferenceType<SimKeyDefinition>(value, edge, response, rng, alternative);                    
                
                case SimLootType.Talisman:
                    return AwardReferenceType<SimTalismanDefinition>(value, edge, response, rng, alternative);
                case SimLootType.Fragment:
                    return AwardReferenceType<SimFragmentDefinition>(value, edge, response, rng, alternative);
                    
                case SimLootType.XP:                    
                    return AwardResourceValue(response.XP, value, edge.QuantityOverride, rng, alternative, GlobalVars.XPValue);                    
                
                case SimLootType.Gold:
                    return AwardResourceValue(response.Gold, value, edge.QuantityOverride, rng, alternative, GlobalVars.GoldValue);                    
                
                case SimLootType.PlayerXP:                    
                    return AwardResourceValue(response.PlayerXP, value, edge.QuantityOverride, rng, alternative, GlobalVars.PlayerXPValue);                    
                
                case SimLootType.Premium:                    
                    return AwardResourceValue(response.Premium, value, edge.QuantityOverride, rng, alternative, GlobalVars.PremiumValue);                    
                
                case SimLootType.Stamina:                    
                    return AwardResourceValue(response.Stamina, value, edge.QuantityOverride, rng, alternative, GlobalVars.StaminaValue);                    
                
                case SimLootType.Social:                    
                    return AwardResourceValue(response.Social, value, edge.QuantityOverride, rng, alternative, GlobalVars.SocialValue);                    
                
                case SimLootType.AsyncPVPCoin:
                    return AwardResourceValue(response.APVPCoin, value, edge.QuantityOverride, rng, alternative, APVPVars.APVPCoinValue);
                    
                case SimLootType.AsyncPVPTicket:                    
                    return AwardResourceValue(response.APVPTicket, value, edge.QuantityOverride, rng, alternative, APVPVars.APVPCoinValue);
                //flat item value
                case SimLootType.StoryItemBookOfSouls:
                    // These fixed rewards ignore value and QuantityOverride and add a new entry
                    // with DefaultQuantity 1 each time the edge is reached.
                    response.Items.Add(
                        new LootTableEvaluatorOutput.Item
                        {
                            DefaultQuantity = 1,
                            Type = SimLootType.StoryItemBookOfSouls,                            
                            ReferenceID = -2
                        });
                    return true;
                case SimLootType.StoryItemTemporalShardPast:
                    response.Items.Add(
                        new LootTableEvaluatorOutput.Item
                        {
                            DefaultQuantity = 1,
                            Type = SimLootType.StoryItemTemporalShardPast,
                            ReferenceID = -4
                        });
                    return true;
                case SimLootType.StoryItemTemporalShardFuture:
                    response.Items.Add(
                        new LootTableEvaluatorOutput.Item
                        {
                            DefaultQuantity = 1,
                            Type = SimLootType.StoryItemTemporalShardFuture,                            
                            ReferenceID = -3
                        });
                    return true;
                case SimLootType.ProgressionItemSecretLocation:
                    response.Items.Add(
                        new LootTableEvaluatorOutput.Item
                        {
                            DefaultQuantity = 1,
                            Type = SimLootType.ProgressionItemSecretLocation,                            
                            ReferenceID = -5
                        });
                    return true;
                case SimLootType.Modifier:
                    //hardcoded modifier reference
                    response.Items.Add(
                        new LootTableEvaluatorOutput.Item
                        {
                            DefaultQuantity = 1,
                            Type = SimLootType.Modifier,

                            ReferenceID = 22
                        });
                    return true;
                // Counts as success, so an Or table can roll an empty outcome without aborting the
                // evaluation.
                case SimLootType.NullItem:
                    //no reward
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Weighted pick of one edge: each edge owns the range [prevW, prevW + Weight) of the roll
        /// from rng.Next(total weight). With weights 2, 3 and 5 (total 10), a roll of 4 misses
        /// [0,2) and lands in [2,5), so edge 1 is evaluated with the full value and the others add
        /// nothing.
        /// </summary>
        private bool Or(float value, SimLootGraphNodeDefinition root, LootTableEvaluatorOutput response, blackcomb.common.random.IRandomNumberProvider rng, bool alternative, int version)
        {
            int val = rng.Next(root.GetTotalWeightForVersion(version));
            int prevW = 0;
            int w = 0;
            // If no range contains the roll, index stays 0 and the first edge is used.
            int index = 0;

            var edges = root.GetEdges(version);
            for (int i = 0; i < edges.Count; i++)
            {
                w = prevW + edges[i].Weight;
                if (val >= prevW && val < w)
                {
                    index = i;
                    break;
                }
                prevW = w;
            }

            return EvaluateLootTableEdge(value, edges[index], response, rng, alternative, version);
        }

        /// <summary>
        /// Every edge is evaluated and receives a share of value proportional to its weight, since
        /// value / (total / weight) equals value * weight / total. With value 100 and weights 1 and
        /// 3, the edges get 25 and 75. The loop stops at the first edge that fails.
        /// </summary>
        private bool And(float value, SimLootGraphNodeDefinition root, LootTableEvaluatorOutput response, blackcomb.common.random.IRandomNumberProvider rng, bool alternative, int version)
        {
            var edges = root.GetEdges(version);
            int numChildren = edges.Count;
            // Held as a float so the share below is computed in floating point; integer division
            // would turn 4 / 3 into 1 and hand that edge the whole value.
            float totalWeight = root.GetTotalWeightForVersion(version);

            for (int i = 0; i < numChildren; i++)
            {
                bool result = EvaluateLootTableEdge(value / (totalWeight / edges[i].Weight), edges[i], response, rng, alternative, version);
                if (!result)
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Evaluates every edge in order with the full value, so each child gets the same budget;
        /// the first failure stops the rest and returns false.
        /// </summary>
        private bool Dup(float value, SimLootGraphNodeDefinition root, LootTableEvaluatorOutput response, blackcomb.common.random.IRandomNumberProvider rng, bool alternative, int version)
        {
            var edges = root.GetEdges(version);

            int numChildren = edges.Count;

            for (int i = 0; i < numChildren; i++)
            {
                if (!EvaluateLootTableEdge(value, edges[i], response, rng, alternative, version))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each successful award appends a new Item, so the same reference can appear several times
        /// in Items. A computed count of zero adds nothing but still returns true, so the walk
        /// continues.
        /// </summary>
        private bool AwardReferenceType<T>(float value, SimLootGraphEdgeDefinition edge, LootTableEvaluatorOutput response, blackcomb.common.random.IRandomNumberProvider rng, bool alternative) where T : SimItemDefinition
        {
            T c;
            if (TryGetTunable(edge.TypeReferenceID, response, 1, out c)) //item references are always looked up in version 1.
            {
                var item = new LootTableEvaluatorOutput.Item()
                {
                    Type = edge.LootType,
                    ReferenceID = edge.TypeReferenceID
                    
                };

                int quantity = 0;

                if (edge.QuantityOverride > 0)
                {
                    quantity = edge.QuantityOverride;
                }
                else
                {
                    float itemValue = c.lootValue;
                    quantity = CalculateQuantity(value, itemValue, rng); //this is the loot value of the item being awarded, used to work out how many of it the drop value buys
                }

                // CalculateQuantity gives 0 when the definition's lootValue is 0, or when value is
                // below one unit and the round-up roll fails, and no empty entry is added then.
                if (quantity > 0)
                {
                    item.DefaultQuantity = quantity;
                    response.Items.Add(item);
                }

                return true;

            }
            return false;
        }

        /// <summary>
        /// Converts value into a whole count from the worth of one unit, rounding the remainder up
        /// at random. With value 25 and itemValue 10, dropValue is 2.5, the floor gives 2 and frac
        /// is 0.5, so the result is 3 when the roll is below 0.5 and 2 otherwise. An itemValue of 0
        /// returns 0 before dividing.
        /// </summary>
        private static int CalculateQuantity(float value, float itemValue, blackcomb.common.random.IRandomNumberProvider rng)
        {
            if (itemValue == 0)
            {
                return 0;
            }
            float dropValue = value / itemValue;
            double quantity = Math.Floor(dropValue);
            
            // For a finite dropValue frac lies in [0,1) and acts as the threshold for adding one
            // more unit.
            double frac = dropValue - quantity;
            
            if (rng.NextDouble() < frac)
            {
                quantity++;
            }
            
            return (int)quantity;
        }


        #endregion CoreLogic
    }
}
