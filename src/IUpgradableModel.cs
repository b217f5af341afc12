using Lornetro;
using Lornetro.UpgradableModel;

// An item the player can power up and evolve (a character or a talisman), as
// the power-up and evolve panels see it.
public interface IUpgradableModel
{
    long ItemInstanceId { get; }
    bool IsMaxLevel { get; }

    UpgradeData GetUpgradeDataForXp(int awardedXp);
    UpgradeData GetUpgradeDataForDefinition(SimItemDefinition itemDef);
    void ModelUpgrade(object[] materials);
    void ModelChanged();
    bool CanEvolve();
    bool ModelEvolve();
}
