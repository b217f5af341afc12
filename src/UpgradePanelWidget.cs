/*
 * A base panel for upgrade previews: once model is set, ConfigureUsingUpgradeData builds
 * UpgradeData from awarded XP or from an item definition. That data drives a generated list of
 * stat rows, the optional exp bar and OnLevelChanged. The XP properties read Data, which is null
 * until Configure runs.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using Lornetro.UpgradableModel;
using TalviNia;
using UnityEngine;

public class UpgradePanelWidget : MonoBehaviour
{
    public event Action<bool> OnLevelChanged = delegate { };

    public UpgradeData Data { get; private set; }

    private List<UpgradeStatsDetail> upgradeStatsDetail;

    [SerializeField]
    protected ExpProgressBarWidget expBar;
    [SerializeField]
    private UIArray upgradeItemsGenerator;
    [SerializeField]
    private UIGrid elementGrid;
    
    protected IUpgradableModel model;

    protected void ConfigureUsingUpgradeData(int awardedXp)
    {//fills data from model that is already set, using amount of fodder xp awarded
        UpgradeData data = model.GetUpgradeDataForXp(awardedXp);
        Configure(data);
    }

    protected void ConfigureUsingUpgradeData(SimItemDefinition itemDefinition)
    {
        UpgradeData data = model.GetUpgradeDataForDefinition(itemDefinition);
        Configure(data);
    }

    protected void Configure(UpgradeData powerUpData)
    {
        // A fresh list is made before Generate because SetUpgradeStatsDetail adds each new row to
        // it, so AnimateStats only reaches rows from the latest Configure.
        upgradeStatsDetail = new List<UpgradeStatsDetail>();

        upgradeItemsGenerator.Generate(powerUpData.upgradeStatsDetail, SetUpgradeStatsDetail);
        elementGrid.Reposition();
        Data = powerUpData;

        OnLevelChanged(powerUpData.isMaxLevel);
        if (expBar != null)
        {
            expBar.Configure(powerUpData, true);
        }
    }

    protected void SetUpgradeStatsDetail(UpgradeStatDetails data, GameObject prefab)
    {
        UpgradeStatsDetail item = prefab.GetComponent<UpgradeStatsDetail>();
        // The stat key is mapped through UIConstants.StatsKeys and then localized; the before and
        // after values are shown as plain strings.
        item.Configure(LocManager.Instance.GetLocString(UIConstants.StatsKeys[data.statKey]), data.from.ToString(),
            data.to.ToString());
        upgradeStatsDetail.Add(item);
    }

    protected void AnimateStats()
    {
        foreach (UpgradeStatsDetail stats in upgradeStatsDetail)
        {
            stats.Animate();
        }
    }

    protected void AnimateXp()
    {
        // The helper's value is wrapped to 0–100 and scaled to 0–1, so 250 gives 0.5. A result of
        // 0 when projected XP has reached max-level XP becomes 1, which shows a full bar instead
        // of an empty one.
        float p = expBar.ExpProgressHelper(Data) % 100f / 100f;
        p = (p == 0 && Data.projectedXp >= Data.maxLevelBaseXp) ? 1 : p;
        expBar.Animate((int) Data.currentLevel, (int) Data.upgradedLevel, p);
    }

    public int CurrentXP
    {
        get { return Data.currentXp; }
    }

    public int ProjectedXP
    {
        get { return Data.projectedXp; }
    }

    public int NextLevelXP
    {
        get { return Data.nextLevelBaseXp; }
    }

    public int MaxLevelXp
    {
        get { return Data.maxLevelBaseXp; }
    }
}
