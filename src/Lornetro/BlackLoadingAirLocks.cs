/*
 * Holds named LoadingAirLock scopes and an optional character LoadingCache, and routes asset loads
 * into whichever airlock is currently main. A ViaLoading switch opens the loading-screen airlock,
 * makes it current and records a target. sceneLoaded, registered last among scene-replaced
 * callbacks by Initialize, then releases the old airlock, opens the target and sets the target to
 * RELEASE_LOADING. The next scene replacement releases the loading-screen airlock.
 * SwitchToFrontEndInitial goes straight to the front end with no loading stage.
 */
using System.Collections;
using TalviNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using static JalleMex.ResourceLoader;
using DeviceQualityManager = TalviNia.DeviceQualityManager;
using LocManager = TalviNia.LocManager;

namespace Lornetro
{
    public partial class BlackLoadingAirLocks : Singleton<BlackLoadingAirLocks>
    {
        /// <summary>
        /// Each airlock stays null until its Start method or getter creates it, and is set back to
        /// null after Dispose so the next start builds a new one.
        /// </summary>
        private LoadingAirLock battleAirLock;
        private LoadingAirLock frontEndAirLock;
        private LoadingAirLock loadingScreenAirLock;
        private LoadingAirLock uiPermanentAirLock;
        private LoadingAirLock spritePrefabAirLock;
        /// <summary>
        /// Created on first request on devices that are not low-memory; DisposeAirLocks does not
        /// touch it.
        /// </summary>
        private LoadingCache characterCache;
        private string spritePrefabPath;
        /// <summary>
        /// Also serves as the flag for whether GetSpriteGameObject has already created
        /// spritePrefabAirLock.
        /// </summary>
        private GameObject spritePrefab;

        private const string BATTLE_AIRLOCK = "Battle";
        private const string FRONTEND_AIRLOCK = "Frontend";
        private const string LOADING_SCREEN_AIRLOCK = "LoadingScreen";
        private const string UI_PERMANENT_AIRLOCK = "UIPermanent";
        private const string CHARACTER_CACHE = "Characters";

        public BlackLoadingAirLocks()
        {
            // With FRONTEND as the starting target, the first scene replacement after Initialize
            // opens the front-end airlock unless a switch call changes the target first.
            targetMainAirLock = MainAirLock.FRONTEND;
            spritePrefabPath = ConfigurationConstants.SPRITE_PREFAB_PATH;
        }

        public static new void ResetStaticVariables()
        {
            Singleton<BlackLoadingAirLocks>.SingletonResetStaticVariables();
        }

        /// <summary>
        /// Disposes whichever airlocks exist and clears every reference, including spritePrefab, so
        /// the next GetSpriteGameObject call makes a new sprite airlock; the states and the
        /// character cache are left as they are.
        /// </summary>
        public void DisposeAirLocks()
        {
            if (battleAirLock != null)
            {
                battleAirLock.Dispose();
            }

            if (loadingScreenAirLock != null)
            {
                loadingScreenAirLock.Dispose();
            }

            if (uiPermanentAirLock != null)
            {
                uiPermanentAirLock.Dispose();
            }

            if (spritePrefabAirLock != null)
            {
                spritePrefabAirLock.Dispose();
            }

            if (frontEndAirLock != null)
            {
                frontEndAirLock.Dispose();
            }

            battleAirLock = null;
            loadingScreenAirLock = null;
            uiPermanentAirLock = null;
            spritePrefabAirLock = null;
            spritePrefab = null;
            frontEndAirLock = null;
        }

        public void Initialize()
        {
            //register for level loaded object clearing to be our spigot for change control
            Singleton<JalleMex.ResourceLoader>.Instance.RegisterSceneReplacedCallback(sceneLoaded,
                JalleMex.ResourceLoader.SceneReplacedCallbackPriority.Last);
        }

        /// <summary>
        /// Unused character-cache entries are dropped first, so assets the cache lets go of can be
        /// freed by the asset unload that follows; a GC pass runs only once that unload is done.
        /// </summary>
        public void OnLowMemory()
        {
            LoadingCache cache = GetCharacterCache();
            if (cache != null)
            {
                cache.CleanAllUnused();  
            }

            AsyncOperation aso = JalleMex.ResourceLoader.UnloadUnusedAssetsAso();
            StartCoroutine(UnloadCoroutine(aso));
        }

        public IEnumerator UnloadCoroutine(AsyncOperation aso)
        {
            // Polls once per frame until Unity reports the unload complete, then forces a
            // collection.
            while (!aso.isDone)
            {
                yield return null;
            } 
            System.GC.Collect();
        }

        /// <summary>
        /// The Start methods keep an airlock that already exists, and the Release methods do
        /// nothing when the airlock is null, so repeated calls are harmless.
        /// </summary>
        private void StartBattleAirLock()
        {
            if (battleAirLock == null)
            {
                battleAirLock = new LoadingAirLock(BATTLE_AIRLOCK);
            }
        }

        private void ReleaseBattleAirLock()
        {
            if (battleAirLock != null)
            {
                battleAirLock.Dispose();
                battleAirLock = null;
            }
        }

        private void StartFrontEndAirLock()
        {
            if (frontEndAirLock == null)
            {
                frontEndAirLock = new LoadingAirLock(FRONTEND_AIRLOCK);
            }
        }

        private void ReleaseFrontEndAirLock()
        {
            if (frontEndAirLock != null)
            {
                frontEndAirLock.Dispose();
                frontEndAirLock = null;
            }
        }

        private void StartLoadingScreenAirLock()
        {
            if(loadingScreenAirLock == null)
            {
                loadingScreenAirLock = new LoadingAirLock(LOADING_SCREEN_AIRLOCK);
            }
        }

        private void ReleaseLoadingScreenAirLock()
        {
            if (loadingScreenAirLock != null)
            {
                loadingScreenAirLock.Dispose();
                loadingScreenAirLock = null;
            }
        }

        /// <summary>
        /// Maps currentMainAirLock to its airlock; NONE, RELEASE_LOADING and any other value give
        /// null. The load and instantiate methods below use the result without a null check, so
        /// they need a main airlock to be active.
        /// </summary>
        public LoadingAirLock GetMainActiveAirlock()
        {
            if(currentMainAirLock == MainAirLock.FRONTEND)
            {
                return frontEndAirLock;
            }
            else if(currentMainAirLock == MainAirLock.LOADING)
            {
                return loadingScreenAirLock;
            }
            else if(currentMainAirLock == MainAirLock.BATTLE)
            {
                return battleAirLock;
            }
            return null;
        }

        /// <summary>
        /// Trace: SwitchToBattleViaLoading sets current LOADING and target BATTLE. The next
        /// replacement releases the front end, starts battle, and sets current BATTLE and target
        /// RELEASE_LOADING. The one after that releases the loading screen and sets target NONE.
        /// Later replacements change nothing.
        /// </summary>
        void sceneLoaded(Scene scene)
        {
            if (targetMainAirLock == MainAirLock.BATTLE)
            {
                //switch to battle airlock
                //clean up existing airlocks, start spinners
                ReleaseFrontEndAirLock();
                // The front-end airlock is released before the battle airlock exists, so the two
                // are never open together.
                StartBattleAirLock();

                currentMainAirLock = MainAirLock.BATTLE;
                // The loading-screen airlock stays open through this scene and closes on the
                // following replacement.
                targetMainAirLock = MainAirLock.RELEASE_LOADING;

                //clean up audio as appropriate
                Singleton<AudioManager>.Instance.CleanupUnloaded();
            }
            else if (targetMainAirLock == MainAirLock.FRONTEND)
            {
                ReleaseBattleAirLock();
                StartFrontEndAirLock();

                currentMainAirLock = MainAirLock.FRONTEND;
                targetMainAirLock = MainAirLock.RELEASE_LOADING;

                //clean up audio as appropriate
                Singleton<AudioManager>.Instance.CleanupUnloaded();
            }
            else if(targetMainAirLock == MainAirLock.RELEASE_LOADING)
            {
                //release loading screen airlock if in target mode
                //targetted scene has done its work setting up screen
                ReleaseLoadingScreenAirLock();
                targetMainAirLock = MainAirLock.NONE;
            }
        }

        //transition method for startup manager to kick things off
        //need controlled way to start makr the switch to front end
        //once this is called all loads should route to the frontend airlock
        public void SwitchToFrontEndInitial()
        {
            StartFrontEndAirLock();

            currentMainAirLock = MainAirLock.FRONTEND;
            // NONE makes sceneLoaded skip every branch, and no loading-screen airlock is opened on
            // this path.
            targetMainAirLock = MainAirLock.NONE;
        }

        public void SwitchToFrontEndViaLoading()
        {
            StartLoadingScreenAirLock();

            currentMainAirLock = MainAirLock.LOADING;
            targetMainAirLock = MainAirLock.FRONTEND;
        }

        public void SwitchToBattleViaLoading()
        {
            StartLoadingScreenAirLock();

            currentMainAirLock = MainAirLock.LOADING;
            targetMainAirLock = MainAirLock.BATTLE;
        }

        /// <summary>
        /// Returns null on low-memory devices, so callers must handle null, as OnLowMemory does.
        /// </summary>
        public LoadingCache GetCharacterCache()
        {
            if (Singleton<DeviceQualityManager>.Instance.LowMemoryDevice())
            {
                return null;
            }

            if (characterCache == null)
            {
                characterCache = new LoadingCache(CHARACTER_CACHE, 10, 1);
            }
            return characterCache;
        }

        /// <summary>
        /// Created on first request and not released by any scene switch; only DisposeAirLocks
        /// frees it.
        /// </summary>
        public LoadingAirLock GetUIPermanentAirLock()
        {
            if(uiPermanentAirLock == null)
            {
                uiPermanentAirLock = new LoadingAirLock(UI_PERMANENT_AIRLOCK);
            }
            return uiPermanentAirLock;
        }

        /// <summary>
        /// Loads synchronously, then calls the callback right away with the same object before
        /// returning it.
        /// </summary>
        public Object GetAssetIntoMainActiveAirlock(string path, System.Action<string, UnityEngine.Object> onLoadedCallback = null, LoadingCache cache = null)
        {
            LoadingAirLock std = GetMainActiveAirlock();
            var r = std.GetAsset(path, cache);
            onLoadedCallback?.Invoke(path, r);
            return r;
        }

        public Object InstantiateIntoMainActiveAirlock(string path, Transform parent = null)
        {
            LoadingAirLock std = GetMainActiveAirlock();
            return std.CreateInstance(path, parent, null);
        }

        public Object InstantiateIntoMainActiveAirlock(Object asset, Transform parent = null)
        {
            LoadingAirLock std = GetMainActiveAirlock();
            return std.CreateInstance(asset, parent, null);
        }

        public Object GetAssetIntoMainActiveAirlock(string path)
        {
            LoadingAirLock std = GetMainActiveAirlock();
            return std.GetAsset(path);
        }

        /// <summary>
        /// The first call makes the sprite airlock and loads the prefab at spritePrefabPath. The
        /// texture path is resourcePath + sprite joined with no separator: "UI/Icons/" + "star"
        /// gives "UI/Icons/star", so resourcePath needs its trailing slash.
        /// </summary>
        public UIBasicSprite GetSpriteGameObject(string sprite, string resourcePath)
        {
            if (spritePrefab == null)
            {
                spritePrefabAirLock = new LoadingAirLock(ConfigurationConstants.SPRITE_PREFAB_AIRLOCK);
                spritePrefab = spritePrefabAirLock.GetAsset(spritePrefabPath) as GameObject;
            }

            // A new object named "unknown-sprite" with a UITexture is returned, with no parent
            // set.
            GameObject go = new GameObject("unknown-sprite", typeof(UITexture));

            var _sprite = go.GetComponent<UITexture>();
            _sprite.mainTexture = spritePrefabAirLock.GetAsset(resourcePath + sprite) as Texture;
            UIBasicSprite retObject = _sprite;

            return retObject;
        }
    }
}
