/*
 * Converts an item transaction response into loot-table outputs for display. It produces one
 * LootTableEvaluatorOutput per transaction instance, and each item delta becomes one item holding
 * its definition id, quantity change and loot type.
 */
using blackcomb.common.services.loot;
using Lornetro;
using online.common.services.itemtx;
using System.Collections.Generic;

public static class ItemDisplayHelper {

    public static List<LootTableEvaluatorOutput> ToLootOutput(ItemTxResponse.TxOutputDTO txOutput, bool ignoreNegativeDeltas = false)
    {

        // The capacity is only a preallocation; the list ends up with exactly one entry per
        // instance.
        List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>(txOutput.txInstanceOutputs.Length * 2);

        foreach (var txInstanceOutput in txOutput.txInstanceOutputs)
        {
            LootTableEvaluatorOutput lootTableEval = new LootTableEvaluatorOutput();
            foreach (var itemDelta in txInstanceOutput.itemDeltas)
            {
                // This filter also drops zero deltas. For example, deltas +3, 0 and -2 keep only
                // the +3 item.
                if (ignoreNegativeDeltas && itemDelta.quantityDelta <= 0) continue;
                SimLootType lootType = InventoryTools.ItemDefIdToSimLootType(itemDelta.itemDef_id);

                LootTableEvaluatorOutput.Item lootItem = new LootTableEvaluatorOutput.Item()
                {
                    ReferenceID = itemDelta.itemDef_id,
                    DefaultQuantity = itemDelta.quantityDelta,
                    Type = lootType,
                };
                lootTableEval.Items.Add(lootItem);
            }
            // An instance whose deltas were all skipped still adds an empty output, so positions
            // match txInstanceOutputs.
            outputs.Add(lootTableEval);
        }
        return outputs;
    }
    
}
