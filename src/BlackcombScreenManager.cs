/*
 * Routes the game between its screens and scenes through static helpers, plus a MonoBehaviour that
 * picks the first screen when a scene starts. Start records the first instance as
 * firstLoadScreenManager until the first load finishes, and ShowInitialScreen waits for
 * FirstLoadCanContinue or GameLoader.isComplete before pushing a screen. Most GoTo helpers either
 * write a model payload to ScreenTransitioner and then load a scene through SceneTransitioner, or
 * call TransitionToMainScreen with a payload directly. In each helper that does both, the payload
 * is set before the scene load. ResetStaticVariables clears the shared static first-load state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using blackcomb.common.services.quest;
using System.Linq;
using TalviNia;

public class BlackcombScreenManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives this instance and later managers skip the first-load wait; only
    /// ResetStaticVariables sets it back to false.
    /// </summary>
    static bool firstLoadDone = false;
    bool firstLoadCanContinue;

    #region initial screen manager

    public static BlackcombScreenManager firstLoadScreenManager = null;
    static System.Action popScrollNewsScreenAction;

    public static void ResetStaticVariables()
    {
        firstLoadScreenManager = null;
        firstLoadDone = false;
    }

    void Start()
    {
        // Only instances created before the first load completes register themselves, so
        // FirstLoadCanContinue can be reached through the static field.
        if (!firstLoadDone)
        {
            firstLoadScreenManager = this;
        }

        StartCoroutine(ShowInitialScreen());

    }

    public void FirstLoadCanContinue()
    {
        firstLoadCanContinue = true;
    }

    /// <summary>
    /// Waits until the end of one frame, then acts only if no screen is on the stack; the while
    /// loop always breaks after one pass, so it works like an if. In InitialLoadBlackcomb, the
    /// first run blocks until FirstLoadCanContinue is called, marks the first load done and clears
    /// the static reference, then pushes the initial load screen; later runs push it at once. In
    /// BlackcombMainMenu it waits for GameLoader.isComplete and then pushes the home screen. Any
    /// other scene gets nothing pushed.
    /// </summary>
    IEnumerator ShowInitialScreen()
    {
        yield return new WaitForEndOfFrame();
        while (ScreenManager.Instance.GetScreenStack().Count == 0)
        {
            string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (scene == "InitialLoadBlackcomb")
            {
                if (!firstLoadDone)
                {
                    while (!firstLoadCanContinue)
                    {
                        yield return null;
                    }
                    firstLoadDone = true;
                    firstLoadScreenManager = null;
                }
                ScreenManager.Instance.PushScreen(Loading.InitialLoadScreen, null);
            }
            else if (scene == "BlackcombMainMenu")
            {
                while (!GameLoader.isComplete)
                {
                    yield return null;
                }
                ScreenManager.Instance.PushScreen(Loading.HomeScreen, null);
            }

            break;
        }
    }

    #endregion

    #region screen transition methods

    /// <summary>
    /// Screens are popped first, then the three overlay types, each only if it is currently pushed.
    /// </summary>
    public static void PopAllScreensAndOverlays()
    {
        ScreenManager.Instance.PopAllScreens();

        PopAllOverlays();
    }

    public static void PopAllOverlays()
    {
        PopOverlayIfPushed<LoadingScreen>();
        PopOverlayIfPushed<SceneLoadingScreen>();
        PopOverlayIfPushed<CurrencyOverlayScreen>();
    }

    public static void PopOverlayIfPushed<T>() where T : UIScreen
    {
        UIScreen screen = ScreenManager.Instance.GetScreenOverlay<T>();
        if (screen != null)
        {
            screen.PopMe();
        }
    }

    /// <summary>
    /// Calls EnableInput repeatedly until ScreenManager reports input enabled, and returns at once
    /// if it already is.
    /// </summary>
    public static void ForceEnableInput()
    {
        while (ScreenManager.Instance.InputEnabled == false)
        {
            ScreenManager.Instance.EnableInput();
        }
    }

    public static void GoToSocialScreen(int state, string source)
    {
        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<BlackcombFriendsListScreen>(new FriendsListScreenPayload
        {
            state = state,
            source = source
        });
    }

    public static void GoToPVPScreen()
    {
        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload
        {
            transitionTo = Loading.HomeScreen
        });
    }

    /// <summary>
    /// Returns without doing anything when the inventory screen is already on top. The state
    /// argument only reaches the screen on the direct transition path; the loading-screen path
    /// loads InventoryScreen without a payload here.
    /// </summary>
    public static void GoToCharactersScreen(bool useLoadingScreen, InventoryCharacterPanel.State state = InventoryCharacterPanel.State.STATS)
    {
        if (ScreenManager.Instance.GetTopScreen() is InventoryScreen)
        {
            return;
        }

        if (useLoadingScreen)
        {
            Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, InventoryScreen>(Loading.SceneLoadingScreen, Loading.InventoryScreen);
        }
        else
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen(new InventoryScreenPayload
            {
                playerType = PlayerType.LocalPlayer,
                screenState = state
            }, false);
        }
        
    }

    public static void GoToGachaScreen( bool useLoadingScreen)
    {
        
        if (useLoadingScreen)
        {
            Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, GachaScreen>(Loading.SceneLoadingScreen, Loading.GachaScreen);
        }
        else
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<GachaScreen>();
        }

    }

    /// <summary>
    /// The payload tells the home screen to go on to the world map, optionally opening questId, and
    /// it is set before GoToHomeScreen loads the scene.
    /// </summary>
    public static void GoToSecretLocationQuests(int? questId = null)
    {
        SimLocationDefinition location = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Location, GlobalVars.GetSecretLocationId());
        SimEventBaseDefinition evt = location.Events.FirstOrDefault() as SimEventBaseDefinition;

        Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new HomeScreenModelPayload
        {
            transitionTo = Loading.GetWorldMapScreen,
            openQuestId = questId
        });

        GoToHomeScreen();

    }



    public static void GoToWorldMap(SimEventBaseDefinition questDef, bool fromMatchEnd = true)
    {
        // After a match outside event worlds, the payload carries no eventDef. The map animates
        // only when the local player won, the quest was not already cleared at match start, and
        // the quest is the last event of its location. For example, a first clear of the final
        // event gives true, while replaying an already cleared one gives false.
        if (fromMatchEnd && ((questDef.World.QuestType != BlackcombQuestType.EventWorld)))
        {
             bool isWin =  BlackcombServiceLocator.Get<BlackUnitySim>().IsLocalPlayerWin();
             bool questCleared = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startQuestCleared;
             SimEventBaseDefinition lastEvent = questDef.Location.Events.Last() as SimEventBaseDefinition;
             bool qauestIsLastOne = lastEvent.id == questDef.id;

            Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new WorldScreenModelPayload
            {    
                screenSimDefinition = questDef.World,         
                animate = isWin&&(!questCleared)&& qauestIsLastOne
            });

            Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, WorldScreen>(Loading.SceneLoadingScreen, Loading.GetWorldMapScreen, transitionInfo: null);

            return;
        }

        // Every other case, including event worlds and calls with fromMatchEnd false, opens the
        // map focused on questDef with animation on.
        Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new WorldScreenModelPayload
        {
            screenSimDefinition = questDef.World,
            eventDef = questDef,
            animate = true
        });

        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, WorldScreen>(Loading.SceneLoadingScreen, Loading.GetWorldMapScreen, transitionInfo: null);

    }

    public static void GoToWorldMap(SimWorldDefinition worldDef, WorldScreenModelPayload payload)
    {
        Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(payload);
        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, WorldScreen>(Loading.SceneLoadingScreen, Loading.GetWorldMapScreen, transitionInfo: null);
    }

    /// <summary>
    /// Opens the world without animation and without a focused event.
    /// </summary>
    public static void GoToWorldMap(SimWorldDefinition worldDef)
    {
        WorldScreenModelPayload payload = new WorldScreenModelPayload
        {
            screenSimDefinition = worldDef,
            animate = false
        };
        GoToWorldMap(worldDef, payload);
    }

    public static void GoToHomeScreen()
    {
        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, HomeScreen>(Loading.SceneLoadingScreen, Loading.HomeScreen);
    }

    public static void GotoSacrificeScreen()
    {
        // The scene loads only inside the callback, so whether and when it happens depends on
        // CheckSacrificeRequirements invoking it.
        Singleton<SacrificeManager>.Instance.CheckSacrificeRequirements(delegate
        {
            Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, SacrificeScreen>(Loading.SceneLoadingScreen, Loading.SacrificeScreen);
        });
    }

    public static void GotoFragmentsScreen()
    {
        // Does nothing while fragments are disabled.
        if (!Singleton<FragmentsManager>.Instance.IsEnabled)
        {
            return;
        }

        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, FragmentInventoryScreen>(Loading.SceneLoadingScreen, Loading.FragmentInventoryScreen);
    }

    /// <summary>
    /// If the dungeon is locked, shows a popup naming the quest and world taken from dungeonQuest,
    /// the out value of the unlock check. Otherwise it goes from home to the endless dungeon
    /// screen, passing the quest's location, or null when no quest is given.
    /// </summary>
    public static void OpenBraveNewWorld(SimQuestDefinition quest = null)
    {
        SimQuestDefinition dungeonQuest = null;

        if (!DungeonNotificationManager.Instance.IsBNWDungeonUnlocked(out dungeonQuest))
        {
            ScreenManager.Instance.PushScreen<GenericPopupThree>(null).
                FillTemp(LocManager.Instance.GetLocString(Loading.Attention),
                    LocManager.Instance.GetSubstitutedLocString(Loading.NeedMorePowerTo, $"[0xfa9f3c] {dungeonQuest.name}[-] ", $"[0xfa9f3c] {dungeonQuest.World.name }[-]"),false,LocManager.Instance.GetLocString(Loading.BraveNewWorldNoPing));
        }
        else
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload
            {
                transitionTo = Loading.GetEndlessDungeonScreen,
                screenSimDefinition = quest == null ? null : quest.Location
            });
        }
    }

    /// <summary>
    /// The checks run in order. If dungeons are locked, it shows the unlock popup for the quest at
    /// TimeRiftDungeonsQuestIdUnlock. If the first space map has no active or cooldown world, it
    /// shows a closed popup. Otherwise it opens the time rift for worldId, sends the time_rift_show
    /// tutorial event, and only then calls onSuccess, which may be null.
    /// </summary>
    public static void OpenTimeRift(int worldId,System.Action onSuccess)
    {
        if (!DungeonNotificationManager.Instance.AreDungeonsUnlocked())
        {
            SimQuestDefinition dungeonQuest = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, GlobalVars.TimeRiftDungeonsQuestIdUnlock);
            ScreenManager.Instance.PushScreen<GenericPopupThree>(null).
                FillTemp(LocManager.Instance.GetLocString(Loading.UnlockTimeRifts),
                LocManager.Instance.GetSubstitutedLocString(Loading.NeedMorePowerTo, $"[0xfa9f3c] {dungeonQuest.name}[-] ", $"[0xfa9f3c] {dungeonQuest.World.name }[-]"), false, LocManager.Instance.GetLocString(Loading.Back));
            return;
        }

        if (GenericExtensions.IsNullOrEmpty(SpaceMapDataManager.Instance.SpaceMaps[0].GetActiveOrCooldownWorlds()))
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>(null).Fill(Loading.Oops, Loading.TimeRiftClosed);
        }
        else
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload
            {
                transitionTo = Loading.GoToTimeRift,
                openWorldId = worldId
            });
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("time_rift_show",string.Empty);

            if (onSuccess != null)
                onSuccess();
        }
    }


    #endregion screen transition methods

}
