/*
 * Supplies the team selection screen with its multiplayer behaviour. It takes the first quest
 * definition that the data manager returns. It builds the home panel from the online player's
 * party and the away panel from that quest. The same quest drives the labels, the remaining time
 * and the stamina check. Battling does not start a match here; it only pushes the multiplayer
 * screen, and back returns to the home screen.
 */
using System.Linq;
using Lornetro;
using TalviNia;
using UnityEngine;
using System;

public class MultiplayerTeamSelectionModel : TeamSelectionScreen.IModel
{
    public MultiplayerTeamSelectionModel()
    {
        // Uses whichever quest the dictionary enumerates first; First throws if no quests are
        // loaded, and the as cast leaves questDef null if that entry is not a SimQuestDefinition.
        questDef = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest).Values.ToList().First() as SimQuestDefinition;
    }

    public override void SetTeamModels(TeamSelectionScreen teamSelectionScreen)
    {
        homeTeamModel = new PlayerTeamPanelModel(BlackcombOnlineManager.Instance.Client.PlayerClient.Player.partyDTO, teamSelectionScreen, true);
        awayTeamModel = new EnemyTeamPanelModel(questDef, teamSelectionScreen);
    }


    public override string GetLocationLabel()
    {
        return LocManager.Instance.GetLocString(questDef.name);
    }


    public override string GetDifficultyLabel()
    {
        return LocManager.Instance.GetLocString(questDef.DifficultyName); ;
    }


    public override bool IsTimerEnabled()
    {
        return false;
    }


    public override TimeSpan GetRemainingTime()
    {
        return BlackcombOnlineManager.Instance.Client.QuestClient.GetRemainingTimeForQuest(questDef);
    }

    public override void SetTeamPanels(TeamPanel homeTeamPanel, TeamPanel awayTeamPanel)
    {
        homeTeamPanel.RemoveLastSlot();
        awayTeamPanel.RemoveLastSlot();
        homeTeamPanel.SetPlayersName(string.Empty);
        awayTeamPanel.SetPlayersName(string.Empty);
    }

    public override void SetPartyCosts(GameObject homePartyCost, GameObject awayPartyCost, UILabel homePartyCostLabel, UILabel awayPartyCostLabel)
    {
        awayPartyCost.SetActive(false);
    }

    public override bool CanBattle(int partyCostCurrent, int partyCostAvailable)
    {
        long currentStamina = InventoryTools.GetStaminaQuantityWithGenerators();
        // Stamina includes generators; with a battle cost of 5 and 3 stamina the battle is
        // refused, while a null quest skips this check.
        if (questDef != null && currentStamina < questDef.playBattleCost)
            return false;

        if (partyCostCurrent > partyCostAvailable)
            return false;

        return true;
    }

    public override bool IsStaminaRequirementFulfilled()
    {
        return true;
    }

    public override bool IsLockedSecret()
    {
        return false;
    }

    public override void StartBattle(blackcomb.common.services.players.BlackcombPartyDTO partyDTO, blackcomb.common.services.players.RentalTrooperDTO[] troopers)
    {

        // Input is re-enabled before the multiplayer screen is pushed; the party and troopers
        // arguments are not read.
        if (!ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.EnableInput();
        }

        ScreenManager.Instance.PushScreen<MultiplayerScreen>();
    }
    public override void OnBackButton()
    {
        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
    }

}
