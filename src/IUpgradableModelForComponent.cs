/*
 * Unlike IUpgradableModel, it has no upgrade or evolve actions; it adds a settable ItemDTO,
 * HasEvolution, and builders for upgraded definitions and power-up stat details.
 */
using System.Collections.Generic;
using Lornetro;
using Lornetro.UpgradableModel;

// What ItemUpgradeModelComponent needs of the item it computes upgrades for.
public interface IUpgradableModelForComponent
{
    online.common.services.itemtx.ItemInstanceDTO ItemDTO { get; set; }
    long ItemInstanceId { get; }
    bool IsMaxLevel { get; }
    bool HasEvolution { get; }

    SimItemUpgradeableDefinition CreateUpgradedItemDefinition(SimItemUpgradeableDefinition template, int level);
    List<UpgradeStatDetails> GetPowerUpDetails(SimItemDefinition currentItemDef, SimItemDefinition upgradedItemDef);
    void ModelChanged();
}
