/*
 * Shows a level-up summary with stamina, friend limit and party cost at the previous and new
 * levels, read from growth curve data. Setup fills the labels and stores an optional close
 * callback before the screen is shown. OnPush may start a timer that pops the screen, and OnPop
 * runs the callback once.
 */
using System.Collections;
using UnityEngine;
using System;
using Lornetro;


public class GameLevelUpScreen : BlackcombScreen
{
    public UILabel levelLabel;
    public UILabel oldStaminaLabel;
    public UILabel newStaminaLabel;
    public UILabel oldFriendLimitLabel;
    public UILabel newFriendLimitLabel;
    public UILabel oldPartyCostLabel;
    public UILabel newPartyCostLabel;

    /// <summary>
    /// Seconds before the screen pops itself; zero or less turns off auto-hide.
    /// </summary>
    public float timeToAutoHide;

    private Action OnClose;

    public void Setup(long newLevel, long previousLevel, Action OnClose = null)
    {
        levelLabel.text = newLevel.ToString();
        var allRankDefinitions = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData);
        SimGrowthCurveDefinition playerMatchResourceStaminaCurveDef = allRankDefinitions[(int)GrowthCurveData.PlayerStamina] as SimGrowthCurveDefinition;
        SimGrowthCurveDefinition playerMaxFriendCurveDef = allRankDefinitions[(int)GrowthCurveData.PlayerFriendLimit] as SimGrowthCurveDefinition;
        SimGrowthCurveDefinition partyCostCurveDef = allRankDefinitions[(int)GrowthCurveData.PartyCost] as SimGrowthCurveDefinition;
        // Curve data is indexed from level 1 at index 0, so going from level 4 to level 5 shows
        // Data[3] and Data[4].
        oldStaminaLabel.text = playerMatchResourceStaminaCurveDef.Data[previousLevel - 1].ToString();
        newStaminaLabel.text = playerMatchResourceStaminaCurveDef.Data[newLevel - 1].ToString();
        oldFriendLimitLabel.text = playerMaxFriendCurveDef.Data[previousLevel - 1].ToString();
        newFriendLimitLabel.text = playerMaxFriendCurveDef.Data[newLevel - 1].ToString();
        oldPartyCostLabel.text = partyCostCurveDef.Data[previousLevel - 1].ToString();
        newPartyCostLabel.text = partyCostCurveDef.Data[newLevel - 1].ToString();

        this.OnClose = OnClose;
    }

    public override void OnPush ()
    {
        base.OnPush();
        if (timeToAutoHide > 0.0f)
        {
            StartCoroutine(AutoHide());
        }
    }

    public override void OnPop()
    {
        if (OnClose != null)
        {
            OnClose();
            OnClose = null;
        }
        base.OnPop();
    }

    private IEnumerator AutoHide()
    {
        yield return new WaitForSeconds(timeToAutoHide);
        PopMe();
    }
}
