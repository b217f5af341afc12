/*
 * Drives the team selection screen for one quest given at construction. The player's saved deck
 * for that quest's gameplay mode fills the home panel, the quest's enemies fill the away panel,
 * and the quest's progress record decides whether a secret location is locked. CanBattle combines
 * that lock, a stamina check against the quest's battle cost and the party cost limit. StartBattle
 * hands off to StartQuestBattle, which shows a loading overlay, asks the match service to start
 * the match and loads the gameplay scene on success. Any failure pops every screen and offers only
 * an app reset.
 */
using System;
using blackcomb.common.services.quest;
using Lornetro;
using Lornetro.Events;
using online.common;
using TalviNia;
using UnityEngine;

/// <summary>
/// Establece la configuración de la pantalla de TeamSelectionScreen en el modo PVE
/// </summary>
public class PVETeamSelectionModel : TeamSelectionScreen.IModel
{
    /// <summary>
    /// Fetched once in the constructor and possibly null; IsLockedSecret treats a null record as
    /// not locked.
    /// </summary>
    private readonly blackcomb.client.services.BlackcombQuestProgress questProgress = null;

    public PVETeamSelectionModel(SimQuestDefinition questDef)
    {
        this.questDef = questDef;

        questProgress = BlackcombOnlineManager.Instance.Client.QuestClient.GetQuestProgress(questDef.id);
    }


    /// <summary>
    /// Configura los modelos de los TeamPanel de la TeamSelectionScreen, con el equipo del jugador y los personajes oponentes.
    /// </summary>
    /// <param name="teamSelectionScreen">Referencia a la pantalla actual, para controlar sus elementos.</param>
    public override void SetTeamModels(TeamSelectionScreen teamSelectionScreen)
    {
        // The gameplay mode derived from the quest chooses which saved team deck the home panel
        // shows.
        string gameplayContextType = Singleton<TeamDecksManager>.Instance.GetGameplayModeFrom(questDef);
        blackcomb.common.services.players.BlackcombPartyDTO party = Singleton<TeamDecksManager>.Instance.GetTeamDeckParty(gameplayContextType);
        homeTeamModel = new PlayerTeamPanelModel(party, teamSelectionScreen);
        awayTeamModel = new EnemyTeamPanelModel(questDef, teamSelectionScreen);
    }


    public override string GetLocationLabel()
    {
        return LocManager.Instance.GetLocString(questDef.name);
    }


    public override string GetDifficultyLabel()
    {
        // Secret locations show no difficulty text.
        if (BlackcombQuestValidator.IsSecretLocation(questDef))
            return string.Empty;

        return LocManager.Instance.GetLocString(questDef.DifficultyName);
    }


    public override bool IsTimerEnabled()
    {
        return false;   // Campaign Home remove Timer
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
        // Only the player's party cost is shown; the enemy cost widget is hidden.
        homePartyCost.SetActive(true);
        awayPartyCost.SetActive(false);
    }


    public override bool CanBattle(int partyCostCurrent, int partyCostAvailable)
    {
        // Checks run in order: locked secret, then stamina, then party cost, and any failure
        // refuses battle; for example, a party cost of 12 against 10 available is refused even
        // with enough stamina.
        if (IsLockedSecret())
            return false;

        if (!IsStaminaRequirementFulfilled())
            return false;

        if (partyCostCurrent > partyCostAvailable)
            return false;

        return true;
    }


    public override void SetBattleBtns(ref UILabel battleBtnLabel, ref UILabel battleDisabledBtnLabel)
    {
        // Both the enabled and the disabled battle button show the stamina cost, so the price
        // stays visible when battle is refused.
        battleBtnLabel.text = questDef.playBattleCost.ToString();
        battleDisabledBtnLabel.text = questDef.playBattleCost.ToString();

    }


    public override bool IsStaminaRequirementFulfilled()
    {
        //Evaluamos si el jugador puede empezar la batalla:
        long currentStamina = InventoryTools.GetStaminaQuantityWithGenerators();
        // Written as not-less-than, so equality passes: stamina 5 against a cost of 5 is enough,
        // and a null quest always fails.
        return (questDef != null && !(currentStamina < questDef.playBattleCost));
    }


    public override bool IsLockedSecret()
    {
        return (questProgress != null) && questProgress.IsLockedSecret();
    }


    /// <summary>
    /// Loads into the battle (stages).
    /// </summary>
    public override void StartBattle( blackcomb.common.services.players.BlackcombPartyDTO partyDTO, 
                                      blackcomb.common.services.players.RentalTrooperDTO[] troopers )
    {
        // During the world map fight tutorial step, if the tutorial check allows it, the campaign
        // context id is passed as the gameplay mode; otherwise the default mode argument is used.
        if (TutorialManager.Instance.CurTutorialEventProgress == TutorialEvent.WorldMapGoFight)
        {
            if (TutorialManager.Instance.CheckCanDoTutorialWorldMap())
            {
                string gameplayType = CampaignContext.Id;
                StartQuestBattle(questDef, partyDTO, troopers, gameplayType);
                return;
            }
        }

        StartQuestBattle(questDef, partyDTO, troopers);
    }

    //========================================================
    public static void StartQuestBattle(SimQuestDefinition questDef, 
                                        blackcomb.common.services.players.BlackcombPartyDTO partyDTO, 
                                        blackcomb.common.services.players.RentalTrooperDTO[] troopers,
                                        string gameplayMode = "cmpgn")
    {

        // An event quest whose start status is not SUCCESS sends the player back to the home
        // screen without requesting a match.
        if ( !IsEventQuestValid(questDef) ) // race condition
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
            return;
        }

        ScreenManager.Instance.EnableInput();

        // Stuff we need to persist for hard restarts -->
        SceneTransitioner.TransitionInfo transitionInfo = new SceneTransitioner.TransitionInfo();
        transitionInfo.transitionType = SceneTransitioner.TransitionType.WORLDMAP;
        // This same transition info object goes to the loading screen now and to LoadScene after
        // success, so both see the same quest id.
        transitionInfo.questId = questDef.id;

        SceneLoadingScreen sceneLoadingScreen = ScreenManager.Instance.GetOrCreateUnstackedScreen<SceneLoadingScreen>();

        sceneLoadingScreen.SetTransitionInfo(transitionInfo);

        ScreenManager.Instance.ShowScreenOverlay<SceneLoadingScreen>();
        // Both handlers are attached before Execute sends the request with a 120 second argument.
        Singleton<MatchClientManager>.Instance.StartMatch
            (
                questDef.id,
                partyDTO,
                troopers
            )
        .WithSuccessHandler((resp) =>
            {

                // A response that arrives but is not SUCCESS counts as a server error: all screens
                // and overlays are popped, and a popup offers only an app reset.
                if (resp.result == blackcomb.common.services.match.BlackcombMatchStartResponse.Result.SUCCESS)
                {

                    // The quest-started event is sent before the gameplay scene load begins, and
                    // the currency overlay is hidden after it.
                    Singleton<EventBus>.Instance.Send(new OnQuestStarted(questDef));
                    Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, GameplayScreen>
                    (
                        GameplayScreen.SCREEN_ID,
                        SceneIDs.GAMEPLAY_SCENE,
                        false,
                        false,
                        transitionInfo
                    );
                    ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();

                }
                else
                {

                    BlackcombOnlineManager.Instance.HandleServerError(ApplicationCode.None);
                    BlackcombScreenManager.PopAllScreensAndOverlays();

                    ScreenManager.Instance
                        .PushScreen<GenericPopupOne>()
                        .FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.PVTE0), LocKeys.General_NewBuild, LocKeys.General_RestartBody, () =>
                        {
                            Utility.GameFlowHelpers.ResetApp();
                        });
                }

            })
        .WithFailureHandler((reqInfo, reason, desc) =>
        {


            // The failure reason is cast to ApplicationCode both for error handling and for the
            // code text that the popup shows between the connection error text and the displayed
            // error code.
            BlackcombOnlineManager.Instance.HandleServerError((ApplicationCode)reason);
            BlackcombScreenManager.PopAllScreensAndOverlays();

            string errCode = ((ApplicationCode)reason).ToString();
            ScreenManager.Instance
                .PushScreen<GenericPopupOne>()
                .FillTemp(LocManager.Instance.GetLocString(LocKeys.General_ConnectionError) + "\n" + errCode + "\n" + _dErr.GetString(DisplayedErrorCodes.DEC.PVTE1), LocManager.Instance.GetLocString(LocKeys.General_NewBuild), () =>
            {
                Utility.GameFlowHelpers.ResetApp();
            });

            return true;

        }).Execute(120.0f);

    }
    /// <summary>
    /// Shared by both error popups to produce their displayed error code strings.
    /// </summary>
    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors(ExitGames.Client.Photon.LoadBalancing.NAuth.UseGPBinary);



    /// <summary>
    /// Realizamos check de la validación del quest actual
    /// Devolvemos true si el quest no es un evento,
    /// y si lo es estamos seguros que la validación
    /// sea correcta, porque interbloqueamos estos flow
    /// de eventos hasta resolver la accíon del quest inicial.
    /// </summary>
    /// <returns>Válido</returns>
    private static bool IsEventQuestValid(SimQuestDefinition questDef)
    {
        // Non-event quests are always valid; for event worlds the quest progress record must
        // exist, because its StartStatus is read without a null check.
        bool valid = true;

        if ( BlackcombQuestValidator.IsEventWorld(questDef) )
        {
            valid = BlackcombOnlineManager.Instance.Client.QuestClient.GetQuestProgress(questDef.id).StartStatus == blackcomb.common.services.quest.BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;
        }
        return valid;
    }


    public override void OnBackButton()
    {
        // Back returns to the quest screen for the quest's location rather than to the home
        // screen.
        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(new QuestScreenModelPayload { screenSimDefinition = questDef.Location}, true);
    }
}
