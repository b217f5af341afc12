/*
 * Waits for a reset request and then tears the running game down so it can start again, either by
 * restarting the engine process or by reloading the first scene in place. A request arrives
 * through setAccountSwitch, which writes two static fields. The coroutine started in Start polls
 * them every frame, so any instance's coroutine sees a request made through any other instance.
 * The reset runs in a fixed order: an optional error popup, shutdown of time speed, autoplay and
 * notifications, destruction of scene objects, clearing of a saved preference, then one of the two
 * restart paths. ResetAllStaticVariables is public and static, so it can also be called without a
 * reset request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using GARLETOR;
using GARLETOR.DebugConsole;
using GARLETOR.SkyNet;
using Lornetro;
using Lornetro.Store;
using TalviNia.Store;
using TalviNia.Tags;
using DisplayedErrorCodes;
using TalviNia.BentoIdentity;
using PathologicalGames;
using Prime31;
using SimUtil;
using JalleMex;
using TalviNia;
using BTree;
using Game.UI;
using DG.Tweening;
using online.client.bootstrap;

using online.common.services.photon;

namespace DordaLia
{
    /// <summary>
    /// Must sit on an active GameObject so Start runs and the polling coroutine exists. Each
    /// instance runs its own coroutine, and the first one to see the flag clears it, so only that
    /// one performs the reset.
    /// </summary>
    public class DordaLiaReset : MonoBehaviour
    {
        /// <summary>
        /// Whether the pending reset is an account switch. It is read only in the notification
        /// step, where true also clears saved notifications.
        /// </summary>
        private static bool accountSwitch;
        /// <summary>
        /// Request flag polled by WaitForReset. setAccountSwitch sets it to true, and the coroutine
        /// clears it before doing anything else, so one request causes one reset.
        /// </summary>
        private static bool accountSwitchSet = false;
        
        /// <summary>
        /// Queues a reset. Calling it again before a coroutine sees the flag only overwrites
        /// accountSwitch, so the last value wins.
        /// </summary>
        public void setAccountSwitch(bool isAccountSwitch)
        {
            accountSwitch = isAccountSwitch;
            accountSwitchSet = true;
        }

        /// <summary>
        /// Checks once per frame until a reset is requested, performs that reset, then exits, so
        /// this coroutine handles at most one request.
        /// </summary>
        IEnumerator WaitForReset()
        {
            while (true)
            {
                if (accountSwitchSet)
                {
                    // Cleared before the work starts so other instances polling the same static
                    // flag don't begin a second reset.
                    accountSwitchSet = false;
                    // The restart type decides both whether an error popup is shown first and
                    // which restart path runs at the end.
                    var type = DordaLiaApp.GetRestartType();
                    if (type == DordaLiaApp.RestartType.ERROR_POPUP)
                    {
                        // Local flag captured by the popup's callback. The coroutine stays in the
                        // loop below until the popup invokes that callback.
                        bool showingPopup = true;
                        GenericPopupOne popup = ScreenManager.Instance.ShowScreenOverlay<GenericPopupOne>();
                        // Both texts come from StopAllConnections. The lambda is the popup's
                        // callback and releases the wait loop below.
                        popup.Fill(AuthenticatePhotonClientResponse.StopAllConnections("", 9850), AuthenticatePhotonClientResponse.StopAllConnections("", 5804), () =>
                            {
                                showingPopup = false;
                            }, false, false);
                        
                        // Yielding null waits one frame per pass, so the game keeps updating and
                        // the popup stays usable while the reset is paused.
                        while (showingPopup)
                        {
                            yield return null;
                        }
                    }
                    // Guarded by Exists so the reset only touches a TimeManager that is already
                    // present.
                    if (Singleton<TimeManager>.Exists)
                    {
                        Singleton<TimeManager>.Instance.ResetSpeedSetting();
                    }
                    AutoplayManager.autoPlayEnabled = false;
                    // Saved notifications are cleared only when the reset is an account switch;
                    // other resets keep them.
                    if (Singleton<NotificationService>.Exists && accountSwitch) {
                        Singleton<NotificationService> .Instance.ClearSavedNotifications();
                    }
                    BlackLoadingAirLocks.Instance.DisposeAirLocks();
                    // FindObjectsOfType returns only active objects, so an inactive object is
                    // removed only when a destroyed ancestor takes it along.
                    GameObject[] gameObjects = FindObjectsOfType<GameObject>();
                    foreach (GameObject go in gameObjects)
                    {
                        // Keeps objects with either of two exact names or a name containing a
                        // third string. A kept object whose parent is destroyed still goes with
                        // it. The in-process path yields after this loop, and a coroutine stops
                        // when its GameObject is destroyed, so the object running this coroutine
                        // must be one the filter keeps.
                        if (go.name == AuthenticatePhotonClientResponse.StopAllConnections("", 9887) ||
                            go.name == AuthenticatePhotonClientResponse.StopAllConnections("", 8193) ||
                            go.name.Contains(AuthenticatePhotonClientResponse.StopAllConnections("", 8212)))
                        {
                            continue;
                        }
                        // Destroy takes effect at the end of the frame, so the synchronous steps
                        // below still run with these objects present.
                        Destroy(go);
                    }
                    AssetBundlePreloader.Reset();
                    GameLoader.Reset();
                    
                    // Clears a stored preference before either restart path runs.
                    if( PlayerPrefs.HasKey( AuthenticatePhotonClientResponse.StopAllConnections("", 5898) ) )
                    {
                        PlayerPrefs.DeleteKey( AuthenticatePhotonClientResponse.StopAllConnections("", 7582) );
                    }
                    // UNITY and ERROR_POPUP restart the engine through RestartUnity; any other
                    // type resets inside the running process.
                    if (type == DordaLiaApp.RestartType.UNITY || type == DordaLiaApp.RestartType.ERROR_POPUP)
                    {
                        DordaLiaApp.RestartUnity();
                    }
                    else
                    {
                        // By the end of this wait the sweep's destroys have run, so static state
                        // is reset with the old objects already gone.
                        yield return new WaitForSeconds(0.5f);
                        ResetAllStaticVariables();
                        // Runs after the statics are cleared, because assets still referenced from
                        // static fields count as used and would not be unloaded.
                        AsyncOperation unloadOperation = ResourceLoader.UnloadUnusedAssetsAso();
                        // Polls the AsyncOperation once per frame end until the unload finishes.
                        while (!unloadOperation.isDone)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        yield return new WaitForEndOfFrame();
                        // Forces a managed collection once the unload is done and before the first
                        // scene loads again.
                        System.GC.Collect();
                        yield return new WaitForEndOfFrame();
                        // Loads build index 0 in the default single mode, which replaces all open
                        // scenes and starts the game again from its first scene.
                        SceneManager.LoadScene(0);
                    }
                    // Ends the coroutine after one reset, so this instance handles no further
                    // requests.
                    break;
                }
                // No request yet, so the loop checks again next frame.
                yield return null;
            }
        }

        /// <summary>
        /// Starts polling as soon as the component starts; without this, this instance never acts
        /// on a request.
        /// </summary>
        public void Start()
        {
            StartCoroutine(WaitForReset());
        }

        /// <summary>
        /// Calls each subsystem's static reset hook so the reloaded scene starts from initial
        /// static state rather than values left over from the previous session. It runs on the
        /// in-process path after the object sweep and before assets are unloaded. A new subsystem
        /// with static state is reset only if a call for it is added here.
        /// </summary>
        public static void ResetAllStaticVariables()
        {
            AsyncLoader.ResetStaticVariables();
            // ServiceLocator is cleared here and has its statics reset further down.
            ServiceLocator.Clear();
            BlackMultiplayer.ResetStaticVariables();
            BlackcombTutorialManager.ResetStaticVariables();
            GARLETORDebugConsoleDevice.ResetStaticVariables();
            TimeShifter.ResetStaticVariables();
            LandingScreen.ResetStaticVariables();
            BlackcombAnalytics.ResetStaticVariables();
            LornetroGoogleAnalytics.ResetStaticVariables();
            VFXGlobalParameters.ResetStaticVariables();
            AppState.ResetStaticVariables();
            TunableScriptableObjectDatabase.ResetStaticVariables();
            BlackcombOnlineManager.ResetStaticVariables();
            DialogService.ResetStaticVariables();
            ServiceLocator.ResetStaticVaribles();
            SettingsService.ResetStaticVariables();
            SocialLoginHelper.ResetStaticVariables();
            BlackcombPurchaseRestrictionDecorator.ResetStaticVariables();
            BlackcombTutorialManager.ResetStaticVariables();
            TutorialScreen.ResetStaticVariables();
            AchievementsHandler.ResetStaticVariables();
            AgentPlaybackHandler.ResetStaticVariables();
            DamagePlaybackHandler.ResetStaticVariables();
            VisualManager.ResetStaticVariables();
            GameplayMultiplayer.ResetStaticVariables();
            UIModal.ResetStaticVariables();
            SortingManager.ResetStaticVariables();
            StoreHelper.ResetStaticVariables();
            DungeonNotificationManager.ResetStaticVariables();
            SpaceMapDataManager.ResetStaticVariables();
            ItemView.ResetStaticVariables();
            AutoplayManager.ResetStaticVariables();
            CameraShake.ResetStaticVariables();
            DirectionalLightFX.ResetStaticVariables();
            TimeKeeper.ResetStaticVariables();
            ObjectStateBinder.ResetStaticVariables();
            LornetroAppsFlyer.ResetStaticVariables();
            LornetroFacebookAnalytics.ResetStaticVariables();
            DisplayedErrors.ResetStaticVariables();
            ServerSelector.ResetStaticVariables();
            GenericVFXManager.ResetStaticVariables();
            AudioManager.ResetStaticVariables();
            BlackcombDeeplinkingManager.ResetStaticVariables();
            APVPMatchManager.ResetStaticVariables();
            MatchClientManager.ResetStaticVariables();
            AutomatedSavingHandler.ResetStaticVariables();
            BlackcombLoginFlow.ResetStaticVariables();
            NotificationService.ResetStaticVariables();
            TimeManager.ResetStaticVariables();
            BlackcombPurchaseHandler.ResetStaticVariables();
            SceneTransitioner.ResetStaticVariables();
            ScreenTransitioner.ResetStaticVariables();
            BlackDebugConsoleHandler.ResetStaticVariables();
            PopUpManager.ResetStaticVariables();
            OnScreenDebugLog.ResetStaticVariables();
            SacrificeManager.ResetStaticVariables();
            CameraManager.ResetStaticVariables();
            LocManager.ResetStaticVariables();
            BehaviourTree.ResetStaticVariables();
            BehaviourTreeCollection.ResetStaticVariables();
            CallbackListener.ResetStaticVariables();
            AutorotationManager.ResetStaticVariables();
            LocationInfoTracker.ResetStaticVariables();
            EventBus.ResetStaticVariables();
            DeviceQualityManager.ResetStaticVariables();
            WWWCallHelper.ResetStaticVariables();
            GameQAStats.ResetStaticVariables();
            BlackcombSocialFriendsManager.ResetStaticVariables();
            IAPManager.ResetStaticVariables();
            GameAccountManager.ResetStaticVariables();
            InvitationManager.ResetStaticVariables();
            RelationManager.ResetStaticVariables();
            SocialFriendsManager.ResetStaticVariables();
            FyberManager.ResetStaticVariables();
            GARLETORDebugManager.ResetStaticVariables();
            GARLETORDebug.ResetStaticVariables();
            ExceptionMonitor.ResetStaticVariables();
            PersistenceManager.ResetStaticVariables();
            ShaderManager.ResetStaticVariables();
            ScreenManager.ResetStaticVariables();
            BlackcombScreenManager.ResetStaticVariables();
            UIScreen.ResetStaticVariables();
            CSVReader.ResetStaticVariables();
            SerializationCatalog.ResetStaticVariables();
            StringBuilderIntern.ResetStaticVariables();
            Math3d.ResetStaticVariables();
            ModuleContext.ResetStaticVariables();
            ObjectTag.ResetStaticVariables();
            PlatformInfo.ResetStaticVariables();
            ProfileTimer.ResetStaticVariables();
            UIRendererWidget.ResetStaticVariables();
            SimManager.ResetStaticVariables();
            SimObject.ResetStaticVariables();
            SkyNetManager.ResetStaticVariables();
            SponsorPayPluginMonoBehaviour.ResetStaticVariables();
            RagTagCollection.ResetStaticVariables();
            UnityObjectNameCache.ResetStaticVariables();
            BlackcombFriendsListScreen.ResetStaticVariables();
            PurchaseHandler.ResetStaticVariables();
            SkyNetPhoton.ResetStaticVariables();
            NetStatistics.ResetStaticVariables();
            BentoFriendImageLoader.ResetStaticVariables();
            BentoSocial.ResetStaticVariables();
            BentoSocialWrapper.ResetStaticVariables();
            ExternalIdentityFlow.ResetStaticVariables();
            VirtualCurrencyPurchaseFlow.ResetStaticVariables();
            StoreItemFyberVideo.ResetStaticVariables();
            BentoSocialUI.ResetStaticVariables();
            FriendFinderPanel.ResetStaticVariables();
            FriendManagerPanel.ResetStaticVariables();
            AccountScreen.ResetStaticVariables();
            ReflectionCache.ResetStaticVariables();
            ObjectList.ResetStaticVariables();
            RequestDispatcher.ResetStaticVariables();
            UnityHttpProvider.ResetStaticVariables();
            CsvHandler.ResetStaticVariables();
            EasyButton.ResetStaticVariables();
            EasyJoystick.ResetStaticVariables();
            EasyTouch.ResetStaticVariables();
            VirtualScreen.ResetStaticVariables();
            UICamera.ResetStaticVariables();
            NGUIText.ResetStaticVariables();
            NGUITools.ResetStaticVariables();
            Localization.ResetStaticVariables();
            UIPanel.ResetStaticVariables();
            UIBasicSprite.ResetStaticVariables();
            UIDrawCall.ResetStaticVariables();
            UIInput.ResetStaticVariables();
            UILabel.ResetStaticVariables();
            UIRoot.ResetStaticVariables();
            UITooltip.ResetStaticVariables();
            UITweener.ResetStaticVariables();
            SpringPosition.ResetStaticVariables();
            UIRect.ResetStaticVariables();
            SpringPanel.ResetStaticVariables();
            ByteReader.ResetStaticVariables();
            ActiveAnimation.ResetStaticVariables();
            UIToggle.ResetStaticVariables();
            UIScrollView.ResetStaticVariables();
            UIProgressBar.ResetStaticVariables();
            UIPopupList.ResetStaticVariables();
            UIPlayTween.ResetStaticVariables();
            UIPlayAnimation.ResetStaticVariables();
            UIEventTrigger.ResetStaticVariables();
            TypewriterEffect.ResetStaticVariables();
            UIDragDropRoot.ResetStaticVariables();
            UIKeyNavigation.ResetStaticVariables();
            PoolManager.ResetStaticVariables();
            EtceteraManager.ResetStaticVariables();
            GARLETORNativeHelpers.ResetStaticVariables();
            ScriptableObjectDatabase.ResetStaticVariables();
            Callbacks.ResetStaticVariables();
            XMLReader.ResetStaticVariables();
            AssetBundlePreloader.ResetStaticVariables();
            TutorialManager.ResetStaticVariables();
            SimTickVars.ResetStaticVariables();
            SimVector3.ResetStaticVariables();
            TalviNia.Store.PurchaseItem.MetaKey.ResetStaticVariables();
            blackcomb.common.services.loot.BlackcombLootEvaluator.ResetStaticVariables();
            SimQuestDefinition.ResetStaticVariables();
            SimDataManager.ResetStaticVariables();
            SimScenarioData.BattleFormationDef.ResetStaticVariables();
            CharacterAnimator.ResetStaticVariables();
            Unibiller.ResetStaticVariables();
            GARLETORNativeHelpers.ResetStaticVariables();
            NFDontDestroyOnLoadObjects.ResetStaticVariables();
            SacrificeScreen.ResetStaticVariables();
            AssetBundleManager.ResetStaticVariables();
            // DOTween.Clear(true) kills all tweens and also resets DOTween's own settings to their
            // defaults.
            DOTween.Clear( true );
            EtceteraAndroid.ResetStaticVariables();
            EtceteraAndroidManager.ResetStaticVariables();
            UnibillUnityUtil.ResetStaticVariables();
            GoogleAnalyticsV4.ResetStaticVariables();
            GameLoader.ResetStaticVariables();
            BlackLoadingAirLocks.ResetStaticVariables();
            ResourceLoader.ResetStaticVariables();
            AssetsDictionary.ResetStaticVariables();
        }
    }
}
