/*
 * Treats a plain success and a warning about empty loot input as acceptable outcomes.
 */
using Lornetro;
using UnityEngine;

namespace blackcomb.common.services.loot
{
    public static class LootTableEvaluationExtensions {
        public static bool IsSuccessOrWarning(this LootTableEvaluationResult result) {
            return result == LootTableEvaluationResult.Success || result == LootTableEvaluationResult.WarningEmptyLootInput;
        }
    }
}
