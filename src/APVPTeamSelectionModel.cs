/*
 * Provides the team selection screen's behaviour for asynchronous PVP. The home team is always the
 * match manager's offense team, and the away team is either the user's defense test party or the
 * target opponent's PVP team. Almost every query reads Singleton<APVPMatchManager>.Instance and
 * its current MatchState. OnBackButton instead uses the state captured by the constructor.
 * Starting a battle first stores the chosen party as the offense team, then either loads the arena
 * scene directly (defense test) or asks the server to start the match.
 */
using System.Collections.Generic;
using Lornetro;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.players;
using online.common.services.photon;
using PathologicalGames;
using TalviNia;
using UnityEngine;

public partial class APVPTeamSelectionModel : TeamSelectionScreen.IModel
{
    /// <summary>
    /// The captured state is read only by OnBackButton, which uses it to pick the screen to return
    /// to.
    /// </summary>
    public APVPTeamSelectionModel(APVPMatchManager.APVPMatchState apvpMatchState)
    {
        this.apvpMatchState = apvpMatchState;
    }
    /// <summary>
    /// Party cost plays no part in this mode, so every character can be picked; SetPartyCosts hides
    /// the cost widgets to match.
    /// </summary>
    public override bool IsCharListElementSelectable(float playerPartyCostCurrent, float playerPartyCostAvailable)
    {
        return true;
    }
    /// <summary>
    /// In any state other than DefenseTest or a matchup/revenge, this method leaves awayTeamModel
    /// unassigned.
    /// </summary>
    public override void SetTeamModels(TeamSelectionScreen teamSelectionScreen)
    {
        homeTeamModel = new PlayerTeamPanelModel(Singleton<APVPMatchManager>.Instance.OffenseTeam, teamSelectionScreen, false);

        if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest)
        {
            awayTeamModel = new PlayerTeamPanelModel(Singleton<APVPMatchManager>.Instance.DefenseTest, null, false);
        }
        else if (Singleton<APVPMatchManager>.Instance.IsMatchUpOrRevenge)
        {
            awayTeamModel = new PvpTeamPanelModel(Singleton<APVPMatchManager>.Instance.TargetOpponent.pvpTeamViewModel);
        }
    }

    /// <summary>
    /// DefenseTest, Revenge and NormalMatch each map to their own localized title; any other state
    /// yields an empty label.
    /// </summary>
    public override string GetLocationLabel()
    {
        switch(Singleton<APVPMatchManager>.Instance.MatchState)
        {
            case APVPMatchManager.APVPMatchState.DefenseTest:
            return LocManager.Instance.GetLocString(PhotonNames.DECK_TITLE);

            case APVPMatchManager.APVPMatchState.Revenge:
            return LocManager.Instance.GetLocString(PhotonNames.REVENGE_TITLE);

            case APVPMatchManager.APVPMatchState.NormalMatch:
            return LocManager.Instance.GetLocString(PhotonNames.REMATCH_TITLE);
        }
        return string.Empty;  
    }
    public override string GetDifficultyLabel()
    {
        return string.Empty;
    }

    public override bool IsTimerEnabled()
    {
        return false;
    }
    public override System.TimeSpan GetRemainingTime()
    {
        return System.TimeSpan.Zero;
    }

    /// <summary>
    /// In DefenseTest both panels show the current user's name, because the away side is the user's
    /// own defense party rather than an opponent.
    /// </summary>
    public override void SetTeamPanels(TeamPanel homeTeamPanel, TeamPanel awayTeamPanel)
    {
        homeTeamPanel.OneEddieOnly();
        awayTeamPanel.OneEddieOnly();
        homeTeamPanel.SetPlayersName(Singleton<APVPMatchManager>.Instance.CurrentUserDef.name);

        if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest)
        {
            awayTeamPanel.SetPlayersName(Singleton<APVPMatchManager>.Instance.CurrentUserDef.name);
        }
        else
        {
            awayTeamPanel.SetPlayersName(Singleton<APVPMatchManager>.Instance.TargetOpponent.name);
        }
    }
    public override void SetPartyCosts(GameObject homePartyCost, GameObject awayPartyCost, UILabel homePartyCostLabel, UILabel awayPartyCostLabel)
    {
        homePartyCost.SetActive(false);
        awayPartyCost.SetActive(false);
    }
    public override void SetLeaderMarkers(GameObject leaderMarker, GameObject bossMarker)
    {
        leaderMarker.SetActive(false);
        bossMarker.SetActive(false);
    }
    /// <summary>
    /// Does nothing in this mode.
    /// </summary>
    public override void SetLeaderMarker(GameObject leaderMarker, TeamPanel playerTeamPanel)
    {
    }

    public override bool IsTroopersListEnabled()
    {
        return false;
    }
    public override bool IsAdditionalInfoEnabled()
    {
        return true;
    }

    /// <summary>
    /// Each of red, green and blue becomes two uppercase hex digits and alpha is dropped; for
    /// example r=31, g=28, b=77 gives "1F1C4D".
    /// </summary>
    static string ColorToHex(Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    static string ColorToNGUILabelColor(Color32 color)
    {
        return "[" + ColorToHex(color) + "]"; // e.g "[1F1C4D]"
    }

    /// <summary>
    /// Sets the bar to the current streak and builds one label line per streak modifier, in the
    /// order the data manager returns them. Lines start in the enabled colour. At the first entry
    /// whose streakNumber is above the streak, a disabled colour tag is inserted once. Because the
    /// tag is never closed, every later line also uses that colour. With streak 3 and thresholds 2,
    /// 3, 5, 7, the first two lines stay enabled and the last two are disabled; a threshold equal
    /// to the streak counts as reached.
    /// </summary>
    public override void SetAdditionalInfo(UISteppedProgressBar streakProgressBar, UILabel streakDetailsLabel, Color enabledColor, Color disabledColor)
    {
        int streakValue = Singleton<APVPMatchManager>.Instance.CurrentUserStreak;
        streakProgressBar.Value = streakValue;
        string streakLabelText = ColorToNGUILabelColor(enabledColor);

        List<SimTunableObject> streakBonusesList = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPStreakModifierData, 1).Values);
        bool colorChange = false;
        for (int i = 0; i < streakBonusesList.Count; i++)
        {
            AsyncPVPStreakModifierData streakData = streakBonusesList[i] as AsyncPVPStreakModifierData;
            if (streakData.streakNumber > streakValue && !colorChange)
            {
                colorChange = true;
                streakLabelText += ColorToNGUILabelColor(disabledColor);
            }
            // A newline goes before every entry except the first, so the label has no trailing
            // newline.
            if (i>0)
            {
                streakLabelText += "\n";
            }
            SimModifierDefinition mod = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Modifier, (int)streakData.streakModifier_id, 1) as SimModifierDefinition;
            // The modifier value is a multiplier turned into a bonus percentage; for example a
            // Value of 1.25 gives 125 - 100 = 25, shown as "25% ".
            string percentage = (mod.Value * 100 - (GARLETOR.fpInt32)100).ToInt().ToString() + "% ";
            streakLabelText += percentage + LocManager.Instance.GetLocString(streakData.streakName);           
        }
        streakDetailsLabel.text = streakLabelText;
    }

    /// <summary>
    /// Only tickets matter here; both party cost arguments are ignored.
    /// </summary>
    public override bool CanBattle(int partyCostCurrent, int partyCostAvailable)
    {
        if (!IsStaminaRequirementFulfilled())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Defense test shows the set-deck text on both buttons, and every other state shows the arena
    /// ticket cost.
    /// </summary>
    public override void SetBattleBtns(ref UILabel battleBtnLabel, ref UILabel battleDisabledBtnLabel)
    {
        if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest)
        {
            battleBtnLabel.text = PhotonNames.SET_DECK_BUTTON;
            battleDisabledBtnLabel.text = PhotonNames.SET_DECK_BUTTON;
        }
        else
        {
            battleBtnLabel.text = APVPVars.ArenaTicketCost.ToString();
            battleDisabledBtnLabel.text = APVPVars.ArenaTicketCost.ToString();
        }        
    }
    /// <summary>
    /// Defense test needs no tickets. Otherwise, stamina counted with generators (argument true)
    /// must be at least ArenaTicketCost.
    /// </summary>
    public override bool IsStaminaRequirementFulfilled()
    {
        if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest)
        {
            return true;
        }
        long currentStamina = InventoryTools.GetStaminaQuantityWithGenerators(true);
        return currentStamina >= APVPVars.ArenaTicketCost;
    }

    public override bool IsLockedSecret()
    {
        return false;
    }
    /// <summary>
    /// Input is re-enabled first, and the offense team is updated before branching so both paths
    /// use the chosen party. In DefenseTest the arena scene loads without a server call. For a
    /// matchup or revenge, StartMatch runs with 120 passed to Execute. In any other state only the
    /// shared steps above run.
    /// </summary>
    public override void StartBattle(BlackcombPartyDTO partyDTO, RentalTrooperDTO[] troopers)
    {
        if (!ScreenManager.Instance.InputEnabled)
			ScreenManager.Instance.EnableInput();

        Singleton<APVPMatchManager>.Instance.UpdateOffenseTeam(partyDTO);

        ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();
        AutoplayManager.SaveAutoplaySettings();
        if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest)
        {
            Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, GameplayScreen>(StageTrackingMessage.GAMEPLAY_STAGE, SceneStageNames.APVP_ARENA);
        }
        else if(Singleton<APVPMatchManager>.Instance.IsMatchUpOrRevenge)
        {
            Singleton<APVPMatchManager>.Instance.StartMatch(partyDTO).
                WithSuccessHandler((AsyncPVPMatchStartResponse resp) =>
                {
                    // When the response result equals PhotonNames.SUCCESS, the player legitimacy
                    // is set to an empty string and a popup is pushed whose callback returns to
                    // the home screen.
                    if (resp.result == PhotonNames.SUCCESS)
                    {
                        BlackcombOnlineManager.Instance.Client.APVPClient.SetPlayerLegitimacy(string.Empty);

                        ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                            PhotonNames.PVPStartError,
                            PhotonNames.PVPJobStartError,
                            () => { Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true); },
                            false,
                            false);


                    }

                }).Execute(120);
        }
    }
    /// <summary>
    /// Clears the manager's match state and opponent data before leaving. DefenseTest returns to
    /// the defense team selection screen and NormalMatch to the PVP screen. Any other captured
    /// state, such as Revenge, opens the PVP screen on its Defense tab.
    /// </summary>
    public override void OnBackButton()
    {
        Singleton<APVPMatchManager>.Instance.ClearState();
        Singleton<APVPMatchManager>.Instance.ResetTargetOpponentData();

        if (apvpMatchState == APVPMatchManager.APVPMatchState.DefenseTest)
        {
            ScreenManager.Instance.PushScreen<PvpDefenseTeamSelectionScreen>();
        }
        else if (apvpMatchState == APVPMatchManager.APVPMatchState.NormalMatch)
        {
            ScreenManager.Instance.PushScreen<PvpScreen>();
        }
        else
        {
            ScreenManager.Instance.PushScreen<PvpScreen>().SetTab(PvpScreen.Tabs.Defense);
        }         
    }
    /// <summary>
    /// The confirm callback opens the real money store with the PVP catalogs at index 0 and updates
    /// the currency overlay's social display.
    /// </summary>
    public override void ModifyNeedStaminaPopUp(GenericPopupTwo popUp)
    {
        popUp.FillTemp(
                LocManager.Instance.GetLocString(PhotonNames.MORE_TICKETS_CONFIRM_INFO),
                LocManager.Instance.GetLocString(PhotonNames.NO_TICKETS_TITLE), // title
                LocManager.Instance.GetLocString(PhotonNames.MORE_TICKETS_BUTTON),  // Confirm button
                null,
                LocManager.Instance.GetLocString(PhotonNames.CASH_SHOP_BUTTON_LABEL_NO_COST),
                () => { ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetPVPStoreCatalogs(), 0); CurrencyOverlayScreen.UpdateSocialDisplay(true, true);  }, // Confirm callback
                PopupScreen.PopupLevel.INFO
            );      
    }
}
