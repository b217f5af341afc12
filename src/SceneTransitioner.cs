/*
 * Moves the game from one scene to another and then brings up a target UI screen, optionally by
 * way of an intermediate transition scene. LoadScene and LoadSceneAdditive store the targets, show
 * a transition overlay, start a minimum loading-screen timer and, half a second later, load the
 * transition scene. LoadSceneDirect and LoadSceneDirectAdditive skip that scene and load the
 * targets at once. Every path ends in LevelWasLoaded, which acts only once the scene-replaced
 * callback has set levelWasLoaded and the timer is no longer pending. It then loads the targets,
 * hands the target screen to ScreenTransitioner, or clears the pending state.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using JalleMex;
using Lornetro;
using DordaLia;

public class SceneTransitioner : Singleton<SceneTransitioner>
{
    /// <summary>
    /// Compared with the active scene's name in LevelWasLoaded to tell that the intermediate scene
    /// has arrived.
    /// </summary>
    private string transitionSceneName;
    private bool loadAsync;
    /// <summary>
    /// Element 0 is the scene whose arrival starts the final screen transition; null means nothing
    /// is pending, and LevelWasLoaded then returns early.
    /// </summary>
    private string[] sceneNames;

    private Type screenToTransition;
    private Type screenToShow;
    private bool hideScreenToTransition;
    /// <summary>
    /// True from LoadSceneAdditive until the transition scene arrives, so the branch that loads the
    /// targets runs once per request.
    /// </summary>
    private bool isWaitingForTransition = false;
    /// <summary>
    /// Reset by every load request and set by OnLevelLoaded; LevelWasLoaded does nothing until it
    /// is true.
    /// </summary>
    private bool levelWasLoaded = false;
    private bool levelLoadCallbackRegistered = false;

    /// <summary>
    /// Set on an instance that destroys itself in Awake, so that its scene callback ignores later
    /// loads.
    /// </summary>
    private bool goingDown = false;

    public Type ScreenToShow
    {
        get
        {
            return screenToShow;
        }
    }

    public class LoadingScreenSettings
    {
        public int id;
        public string locTipId;
    }

    public LoadingScreenSettings NextLoadingScreenSettings
    {
        get;
        set;
    }
    new public static void ResetStaticVariables()
    {
        Singleton<SceneTransitioner>.SingletonResetStaticVariables();
    }


    public void Awake()
    {
        // Registration comes before the duplicate check, so even an instance about to be destroyed
        // registers; the flag lets OnDestroy unregister exactly what was registered.
        if(!levelLoadCallbackRegistered)
        {
            levelLoadCallbackRegistered = true;
            Singleton<ResourceLoader>.Instance.RegisterSceneReplacedCallback(OnLevelLoaded, ResourceLoader.SceneReplacedCallbackPriority.Normal);
        }

        // When an instance already exists, this one is flagged and destroyed instead of being kept
        // across scene loads.
        if ( Singleton<SceneTransitioner>.Exists )
        {
            goingDown = true;

            UnityEngine.Object.Destroy( gameObject );
        }
        else
        {
            NFDontDestroyOnLoadObjects.AddObject( gameObject );
        }
    }
    protected override void OnDestroy()
    {
        if(levelLoadCallbackRegistered)
        {
            levelLoadCallbackRegistered = false;
            Singleton<ResourceLoader>.Instance.UnregisterSceneReplacedCallback(OnLevelLoaded, ResourceLoader.SceneReplacedCallbackPriority.Normal);
        }

        // Call the base class destroy to make this a proper
        // singleton and avoid lifetime issues.
        base.OnDestroy();
    }

    private void CheckLeanplumFixup(string transitionscene, string[] targetscenes)
    {
        // Only when leaving MainMenu for targets that do not include MainMenu does it tell
        // GameLoader that gameplay has ended.
        if ( SceneManager.GetActiveScene().name == "MainMenu" && !targetscenes.Contains( "MainMenu" ) )
        {
            GameLoader gl = BlackcombServiceLocator.Get< GameLoader >();

            if ( gl != null )
            {
                gl.SetInGamePlay( false );
            }
        }
    }

    public class TransitionInfo
    {
        public const string VAL_MAIN_SCREEN_TRANSITION = "MainScreenTransition";

        public string transitionType;
        public int questId;
    }

    public class TransitionType
    {
        public const string QUEST_ENTER = "questEnter";
        public const string QUEST_EXIT = "questExit";
        public const string QUEST_WIN = "questWin";
        public const string QUEST_FAIL = "questFail";
        public const string INTRO_MOVIE = "IntroMovie";
        public const string WORLDMAP = "WorldMap";
    }

    public void LoadScene<TTransitionScreen, UTargetScreen>(string transitionSceneName, string sceneName, TransitionInfo transitionInfo)
        where UTargetScreen : UIScreen 
        where TTransitionScreen : UIScreen
    {
        // Convenience overload: loads synchronously and hides the transition screen at the end.
        this.LoadScene<TTransitionScreen, UTargetScreen>(transitionSceneName, sceneName, false, true, transitionInfo);
    }
    public void LoadScene<TTransitionScreen, UTargetScreen>(string transitionSceneName, string sceneName, bool loadAsync = false, bool hideScreenToTransition = true, TransitionInfo transitionInfo = null)
        where UTargetScreen : UIScreen 
        where TTransitionScreen : UIScreen
    {
        levelWasLoaded = false;
        CancelInvoke("ClearLoadingScreenTimeout");

        LoadSceneAdditive<TTransitionScreen, UTargetScreen>(transitionSceneName, new string[] { sceneName }, loadAsync, hideScreenToTransition, transitionInfo);
    }

    public void LoadSceneAdditive<TTransitionScreen, UTargetScreen>(string transitionSceneName, string[] sceneNames, bool loadAsync = false, bool hideScreenToTransition = true, TransitionInfo transitionInfo = null)
        where UTargetScreen : UIScreen
        where TTransitionScreen : UIScreen
    {
        levelWasLoaded = false;

        CheckLeanplumFixup( transitionSceneName, sceneNames );

        CancelInvoke("ClearLoadingScreenTimeout");
        // The setting is treated as milliseconds: 2000 gives a 2.0-second Invoke. While it is
        // pending, OnLevelLoaded defers to ClearLoadingScreenTimeout.
        Invoke("ClearLoadingScreenTimeout", (float)GlobalVars.MinimumLoadingScreenTime / 1000.0f);

        this.screenToTransition = typeof(TTransitionScreen);
        this.hideScreenToTransition = hideScreenToTransition;

        UIScreen transitionScreen = ScreenManager.Instance.GetScreenOverlay(screenToTransition.Name);

        // When the transition screen is already an overlay, nothing new is shown.
        if (transitionScreen == null)
        {
            // The intro movie uses the data-driven loading screen instead of the requested
            // transition screen.
            if ((transitionInfo != null && transitionInfo.transitionType == TransitionType.INTRO_MOVIE))
            {
                ShowLoadingScreen();
            }
            else
            {
                transitionScreen = ScreenManager.Instance.GetOrCreateUnstackedScreen(screenToTransition.Name);

                var tempLoadingScreen = transitionScreen as SceneLoadingScreen;
                // The transition info is passed on only when the created screen is a
                // SceneLoadingScreen.
                if (tempLoadingScreen != null && transitionInfo != null)
                {
                    tempLoadingScreen.SetTransitionInfo(transitionInfo);
                }

                transitionScreen = ScreenManager.Instance.ShowScreenOverlay(screenToTransition.Name);
            }
        }

        screenToShow = typeof(UTargetScreen);

        this.transitionSceneName = transitionSceneName;
        this.sceneNames = sceneNames;
        this.loadAsync = loadAsync;

        isWaitingForTransition = true;

        //preload transition scene for smooth transition
        StartCoroutine( Coroutines.Delay( 0.5f, () => { Singleton<BlackLoadingAirLocks>.Instance.GetMainActiveAirlock().LoadScenes( new string[]{transitionSceneName}, LoadSceneMode.Single ); } ) );
    }

    public void ShowLoadingScreen()
    {
        // Copies all loading-screen definitions and takes the first one whose requirement is
        // "INTRO_MOVIE"; if none matches, no screen is shown.
        var screens = new System.Collections.Generic.List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.LoadingScreenData).Values);
        SimLoadingScreenDataDefinition Screen = screens.Find((SimTunableObject i) =>
        {
            return (i as SimLoadingScreenDataDefinition).requirement == "INTRO_MOVIE";
        }) as SimLoadingScreenDataDefinition;

        if (Screen != null)
        {
            UIScreen transitionScreen = ScreenManager.Instance.GetScreenOverlay("SceneLoadingScreen");
            // Shown only when not already an overlay and only when the created screen is a
            // SceneLoadingScreen.
            if (transitionScreen == null)
            {
                transitionScreen = ScreenManager.Instance.GetOrCreateUnstackedScreen("SceneLoadingScreen");

                var tempLoadingScreen = transitionScreen as SceneLoadingScreen;
                if (tempLoadingScreen != null)
                {
                    tempLoadingScreen.SetInitSimDefinition(Screen);

                    transitionScreen = ScreenManager.Instance.ShowScreenOverlay("SceneLoadingScreen");
                }
            }
        }
    }

    public void LoadSceneDirect<UTargetScreen>(string sceneName, bool loadAsync = false) where UTargetScreen : UIScreen
    {
        levelWasLoaded = false;
        LoadSceneDirectAdditive<UTargetScreen>(new string[] { sceneName }, loadAsync);
    }

    public void LoadSceneDirectAdditive<UTargetScreen>(string[] sceneNames, bool loadAsync = false) where UTargetScreen : UIScreen
    {
        // No transition scene is involved: isWaitingForTransition stays as it was, so the targets'
        // arrival reaches the final-target branch.
        levelWasLoaded = false;

        CheckLeanplumFixup(string.Empty, sceneNames);

        CancelInvoke("ClearLoadingScreenTimeout");
        Invoke("ClearLoadingScreenTimeout", (float)GlobalVars.MinimumLoadingScreenTime / 1000.0f);

        // Screens are popped before loading, because no overlay covers this path.
        ScreenManager.Instance.PopAllScreens(true);

        screenToShow = typeof(UTargetScreen);

        this.sceneNames = sceneNames;

        StartCoroutine(LoadTargetScenes(sceneNames, loadAsync));
    }


    /// <summary>
    /// Forces a garbage collection, then resumes at the end of the frame.
    /// </summary>
    public IEnumerator CleanupMemory(bool skipUnload = false)
    {

        System.GC.Collect();
        yield return new WaitForEndOfFrame();
    }


    private IEnumerator LoadTargetScenes( string[] sceneNames, bool loadAsync )
    {
        levelWasLoaded = false;
        // Waits for the cleanup coroutine to finish before any scene load starts.
        yield return StartCoroutine( Singleton<SceneTransitioner>.Instance.CleanupMemory( false ) );

        ResourceLoader.LoadingAirLock mainAirLock = Singleton<BlackLoadingAirLocks>.Instance.GetMainActiveAirlock();

        if ( loadAsync )
        {
            bool done = false;
            // The completion callback sets done, and the loop yields one frame at a time until it
            // does.
            mainAirLock.LoadScenesAsync( sceneNames, 666, LoadSceneMode.Single, x => { done = true; } );

            while ( !done )
            {
                yield return null;
            }
        }
        else
        {
            // The synchronous path returns at once; the arrival is still reported through
            // OnLevelLoaded.
            mainAirLock.LoadScenes( sceneNames, LoadSceneMode.Single );
        }

    }

    void OnLevelLoaded(Scene scene)
    {
        if ( goingDown )
        {
            return;
        }

        levelWasLoaded = true;

        // Example: a scene that arrives 0.8 s into a 2 s minimum only sets the flag, and
        // ClearLoadingScreenTimeout calls LevelWasLoaded when the timer fires.
        if (!IsInvoking("ClearLoadingScreenTimeout"))
        {
            LevelWasLoaded();
        }
    }

    // The loading screen has been up its minimum time: the scene change goes on if its scene has loaded.
    void ClearLoadingScreenTimeout()
    {
        LevelWasLoaded();
    }

    void LevelWasLoaded()
    {
        CancelInvoke("ClearLoadingScreenTimeout");

        // When the timer fires before the scene arrives, this returns; the later OnLevelLoaded
        // finds no pending Invoke and calls in directly.
        if (!levelWasLoaded)
            return;

        if (sceneNames == null)
            return;


        Scene scene = SceneManager.GetActiveScene();
        string sceneName = scene.name;

        if (isWaitingForTransition && sceneName == transitionSceneName)
        {
            //loaded transition from current scene
            isWaitingForTransition = false;

            // Screens from the previous scene are torn down before the targets load.
            ScreenManager.Instance.DestroyAllScreens( false );
            ScreenManager.Instance.UnloadUnusedScreenInstances( true );

            // Uses the loadAsync value stored by LoadSceneAdditive.
            StartCoroutine(LoadTargetScenes(sceneNames, loadAsync));
        }
        else if (sceneName == sceneNames[0])
        {
            //loaded final target
            if (screenToTransition != null && hideScreenToTransition)
            {
                // The transition screen's name goes along with the target only when hiding it was
                // requested.
                StartCoroutine(Singleton<ScreenTransitioner>.Instance.TransitionToScreenFromSceneChange(screenToShow.Name, screenToTransition.Name));
            }
            else
            {
                StartCoroutine(Singleton<ScreenTransitioner>.Instance.TransitionToScreenFromSceneChange(screenToShow.Name));

            }
        }
        else
        {
            // Any other scene drops the pending request, so later scene loads are ignored until a
            // new one is made.
            Clear();
        }
    }

    public void SetupNextScreen(int id, string locTipId)
    {
        NextLoadingScreenSettings = new LoadingScreenSettings() { id = id, locTipId = locTipId };
    }

    void Clear()
    {
        transitionSceneName = string.Empty;
        sceneNames = null;
        isWaitingForTransition = false;
        screenToShow = null;
    }
}
