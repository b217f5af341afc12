/*
 * Tutorial node that grants special points, and optionally energy, to the player's or the
 * opponent's challenger in the running simulation, then completes. Without a sim manager it
 * completes with no changes.
 */
using BehaviourTreeInternal;
using BTree;
using Lornetro;

public class TutorialAddSpecialPointsNode : BehaviourTreeNode
{
    public int addAmount;
    public bool setToMax;

    // Energy
    public bool setEnergy;
    public int energyAmount;
    public bool setEnergyToMax;

    public bool forEnemyTeam = false;

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        var blackSim = BlackcombServiceLocator.Get<BlackUnitySim>();
        var simManager = blackSim.SimManager;

        if (simManager == null)
        {
            return STATUS.STATE_COMPLETE;
        }

        // forEnemyTeam selects the opponent faction; every change below goes to that faction's
        // challenger.
        FactionType faction = forEnemyTeam ? simManager.GetOpponentFaction() : simManager.GetPlayerFaction();
        var playerChallenger = simManager.GetPlayerChallengerByFaction(faction);

        if (setToMax)
        {
            // Max is reached by adding SpecialMaxValue, not by assigning it.
            playerChallenger.AddSpecialPoints(GlobalVars.SpecialMaxValue);
        }
        else
        {
            playerChallenger.AddSpecialPoints(addAmount);
        }

        if (setEnergy)
        {
            // Energy differs from points: the max branch adds EnergyMaxValue, while the other
            // branch assigns energyAmount outright through SetEnergy.
            if (setEnergyToMax)
            {
                playerChallenger.AddEnergy(GlobalVars.EnergyMaxValue);
            }
            else
            {
                playerChallenger.SetEnergy(energyAmount);
            }
        }

        return STATUS.STATE_COMPLETE;
    }
}
