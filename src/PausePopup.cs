/*
 * The in-match pause menu. Pushing it pauses TimeManager and switches to pause music. Popping it
 * restores the audio snapshot and reapplies the game speed. In single-player sessions that are not
 * PVP and not a replay, it looks up the active quest and shows its objectives, unless the quest is
 * an event world or a regular dungeon. Exit first opens a confirmation popup, whose confirm leads
 * to ExitGame. Update rewrites the speed label every frame.
 */
using TalviNia.Tags;
using Lornetro;
using blackcomb.common.services.quest;
using online.common.services.photon;
using UnityEngine;
using Game.UI;

public class PausePopup : UIScreen
{
    [RagTag("Speed_Label")]
    private UILabel speedLabel;
    [RagTag("Objectives_Info")]
    private ObjectivesInfo objectivesInfo;

    private BlackUnitySim unitySim;

    [RagTag("BackgroundContainer")]
    private Transform backgroundContainer;

    [RagTag("MenuContainer")]
    private Transform menuContainer;

    private Vector3 menuContainerStartPos;

    /// <summary>
    /// Lets other code tell whether this pause ended by exiting rather than by resuming.
    /// </summary>
    public bool ExitCalled
    {
        get;
        private set;
    }

    private void Awake()
    {
        // The starting position is captured once, so OnPush can put the menu back after an earlier
        // push has moved it.
        menuContainerStartPos = menuContainer.localPosition;
    }

    public override void OnPush()
    {
        base.OnPush();
        // Reset on each push so the flag only reports exits from the current pause.
        ExitCalled = false;
        BlackcombServiceLocator.Get<TimeManager>().Pause();
        Singleton<AudioManager>.Instance.ConfigurePauseMusic();

        // Kept in a field because ExitGame later checks IsReplayActive on it.
        unitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
        if (!unitySim.IsMultiplayer && !unitySim.IsAPVPEnabled && !unitySim.IsReplayActive)
        {
            var quests = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);
            long activeQuestId = (long)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId;
            
            // The active quest id is cast to int and used as a list index, so the position of each
            // quest in the list must match its id.
            SimQuestDefinition currentQuest = quests[(int)activeQuestId] as SimQuestDefinition;
            if (!BlackcombQuestValidator.IsEventWorld(currentQuest) && !BlackcombQuestValidator.IsRegularDungeon(currentQuest))
            {
                menuContainer.localPosition = menuContainerStartPos;
                objectivesInfo.gameObject.SetActive(true);
                objectivesInfo.Configure(currentQuest, unitySim.GetObjectiveStates);
            }
            else
            {
                // For event worlds and regular dungeons, no objectives are shown, and the menu
                // moves to the background container's position.
                menuContainer.localPosition = backgroundContainer.localPosition;
                objectivesInfo.gameObject.SetActive(false);
            }
        }
        else
        {
            // In multiplayer, PVP and replays, objectives are hidden and the menu position is left
            // as it was.
            objectivesInfo.gameObject.SetActive(false);
        }
    }

    public override void OnPop()
    {
        base.OnPop();

        Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary();
        // The speed is reapplied after the audio restore, which undoes the Pause from OnPush.
        BlackcombServiceLocator.Get<TimeManager>().ApplySpeed();
    }

    /// <summary>
    /// Called when the menu button is pressed.
    /// </summary>
    [RagTagButton("Menu_Btn")]
    public void OnPause()
    {
        ScreenManager.Instance.PopScreen<PausePopup>();
    }

    /// <summary>
    /// Called when the speed button is pressed.
    /// </summary>
    [RagTagButton("PlaySpeed_Btn")]
    public void OnPlaySpeed()
    {
        BlackcombServiceLocator.Get<TimeManager>().ChangeSpeed();
    }

    /// <summary>
    /// Called when the autoplay button is pressed.
    /// </summary>
    [RagTagButton("AutoPlay_Btn")]
    public void OnAutoPlay()
    {
        BlackcombServiceLocator.Get<AutoplayManager>().ChangeState();
    }

    /// <summary>
    /// Called when the close button is pressed.
    /// </summary>
    [RagTagButton("Close_Btn")]
    public void OnClose()
    {
        ScreenManager.Instance.PopScreen<PausePopup>();
    }

    private void ExitGame()
    {
        ExitCalled = true;
        ScreenManager.Instance.PopScreen<PausePopup>();
        // A replay ends through APVPMatchManager. Otherwise a quit command of type Resurrect goes
        // into the simulation.
        if (unitySim.IsReplayActive)
        {
            Singleton<APVPMatchManager>.Instance.EndReplay();
        }
        else
        {
            BlackcombServiceLocator.Get<BlackUnitySim>().InsertCommand(new SimCommandQuitGame(QuitGameType.Resurrect));
        }
    }

    /// <summary>
    /// Called when the exit button is pressed.
    /// </summary>
    [RagTagButton("Exit_Btn")]
    public void OnExit()
    {
        // ExitGame is passed to the confirmation popup as its callback, so exiting waits for that
        // popup.
        ScreenManager.Instance.PushScreen<GenericPopupTwo>().Fill("GENERIC_ARE_YOU_SURE", "PLEASE_WAIT_POPUP_FILL", null, "EXIT_BUTTON", ExitGame);
    }

    private void Update()
    {
        // The time scale is rounded to the nearest integer, so a scale of 1.5 shows as "x2".
        speedLabel.text = "x" + Mathf.RoundToInt(Singleton<TimeManager>.Instance.GetTimeScale());
    }
}
