/*
 * Supplies the team selection screen's behaviour for a dungeon quest. The home party is deck 0 of
 * the gameplay mode that TeamDecksManager derives from the quest, and the away side is built from
 * the quest definition. Party cost is switched off. Battling is allowed only when stamina without
 * generators covers the quest's playBattleCost. Starting hands off to
 * PVETeamSelectionModel.StartQuestBattle with the war stage tracking message, and going back opens
 * the quest screen at the quest's location.
 */
using Lornetro;
using blackcomb.common.services.players;
using PathologicalGames;
using TalviNia;
using UnityEngine;

public partial class DungeonTeamSelectionModel : TeamSelectionScreen.IModel
{
    public DungeonTeamSelectionModel(Lornetro.SimQuestDefinition questDef)
    {
        this.questDef = questDef;
    }
    public override void SetTeamModels(TeamSelectionScreen teamSelectionScreen)
    {
        string playerSelectedMode = Singleton<TeamDecksManager>.Instance.GetGameplayModeFrom(questDef);
        BlackcombPartyDTO playerParty = Singleton<TeamDecksManager>.Instance.GetTeamDeckParty(playerSelectedMode, 0);

        homeTeamModel = new PlayerTeamPanelModel(playerParty, teamSelectionScreen, false);
        awayTeamModel = new EnemyTeamPanelModel(questDef, teamSelectionScreen);
    }

    public override string GetLocationLabel()
    {
        return LocManager.Instance.GetLocString(questDef.name);
    }
    public override string GetDifficultyLabel()
    {
        return string.Empty;
    }

    /// <summary>
    /// The timer is shown only for quests with a positive cooldown; the remaining time comes from
    /// the quest client.
    /// </summary>
    public override bool IsTimerEnabled()
    {
        return questDef.cooldownTime > 0;
    }
    public override System.TimeSpan GetRemainingTime()
    {
        return BlackcombOnlineManager.Instance.Client.QuestClient.GetRemainingTimeForQuest(questDef);
    }

    public override void SetTeamPanels(TeamPanel homeTeamPanel, TeamPanel awayTeamPanel)
    {
        // The away panel drops its last slot before both player names are cleared.
        awayTeamPanel.RemoveLastSlot();

        homeTeamPanel.SetPlayersName(string.Empty);
        awayTeamPanel.SetPlayersName(string.Empty);
    }
    public override void SetPartyCosts(GameObject homePartyCost, GameObject awayPartyCost, UILabel homePartyCostLabel, UILabel awayPartyCostLabel)
    {
        homePartyCost.SetActive(false);
        awayPartyCost.SetActive(false);
    }

    public override bool CanBattle(int partyCostCurrent, int partyCostAvailable)
    {
        return IsStaminaRequirementFulfilled();
    }
    public override void SetBattleBtns(ref UILabel battleBtnLabel, ref UILabel battleDisabledBtnLabel)
    {
        battleBtnLabel.text = questDef.playBattleCost.ToString();
        battleDisabledBtnLabel.text = questDef.playBattleCost.ToString();
    }
    public override bool IsStaminaRequirementFulfilled()
    {
        long currentStamina = InventoryTools.GetStaminaQuantityWithGenerators(false);
        // Stamina is counted with the generator flag false, and a null quest definition makes the
        // check fail.
        return questDef != null && currentStamina >= questDef.playBattleCost;
    }

    public override bool IsLockedSecret()
    {
        return false;
    }
    public override void StartBattle(BlackcombPartyDTO partyDTO, RentalTrooperDTO[] troopers)
    {
        PVETeamSelectionModel.StartQuestBattle(questDef, partyDTO, troopers, StageTrackingMessage.WAR_STAGE);
    }
    public override void OnBackButton()
    {
        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(new QuestScreenModelPayload { screenSimDefinition = questDef.Location }, true);
    }
    public override int GetHomePartyCost(TeamPanel panel)
    {
        return 0;       // no party cost in dungeon battle mode is present.
    }
}
