/*
 * Fills the local asset bundle cache in two groups: the fixed onboarding bundle names, and every
 * other bundle the assets dictionary lists. Coroutines driven by a GameLoader check free disk
 * space and ask for confirmation when the device is not on a local-area network. They then start
 * AssetBundleManager downloads and poll it every frame to update the landing screen. On failure
 * they show a popup whose OK button resets the app. Static properties carry progress and error
 * state for other code, and Reset clears them. WaitForOnboardingBundleDownloadToFinish chains into
 * IssueMainBundleDownload, and a character texture prefill may run alongside the onboarding
 * download.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Lornetro.Events;

using common.x.persistence;

using JalleMex;

using TalviNia;

using UnityEngine;

public partial class AssetBundlePreloader {
    public bool skipPreloading;

    // Two weeks in seconds.
    private const int BUNDLE_CLEANING_TIME = 1209600;

    public static bool IsComplete { get; private set; }
    /// <summary>
    /// Set by LoadingErrorCallback and cleared by Reset.
    /// </summary>
    public static bool LoadingError { get; private set; }
    /// <summary>
    /// Holds the remaining count reported by ProgressCallback, or the number of missing onboarding
    /// bundles when that download is set up.
    /// </summary>
    public static int BundlesToDownload { get; private set; }
    public static float CurrentProgress { get; private set; }
    /// <summary>
    /// Gate that WaitForDlConfirmation polls; it becomes true at once on a local-area connection,
    /// or when the warning popup's OK is pressed.
    /// </summary>
    public static bool ProceedWithDownload { get; private set; }

    /// <summary>
    /// When false, BackgroundDownloadMainBundles does nothing, and IssueMainBundleDownload never
    /// shows the confirmation prompt.
    /// </summary>
    public static bool enableBackgroundDownloading = true;

    /// <summary>
    /// Instance field, so Reset does not touch it; it turns true when CharacterPrefill finishes or
    /// when the prefill is skipped.
    /// </summary>
    public bool CharacterPrefillComplete;

    /// <summary>
    /// Resource paths that CharacterPrefill loads one after another.
    /// </summary>
    private readonly string[] firstBattleCharacters =
    {
        // Rabbit.
        "tex_char_rabbit",

        // Chicken.
        "tex_char_chicken",

        // Boar.
        "tex_char_boar",

        // Mushroom.
        "tex_char_mushroom",

        // Dino.
        "tex_char_dino",

        // Raccoon.
        "tex_char_raccoon",

        // Turtle.
        "tex_char_turtle",

        // Fox.
        "tex_char_fox",

        // Human.
        "tex_char_human",
    };

    /// <summary>
    /// Stays -1 until BackgroundDownloadMainBundles actually starts a download, then holds how many
    /// bundles it requested.
    /// </summary>
    public static int MainBundlesToDownload { get; set; }
    public static int OnboardingBundlesToDownload { get; set; }
    /// <summary>
    /// Overwritten at the end of every ImmediateDownloadBundles run, with an empty string when no
    /// error message was built.
    /// </summary>
    public static string ErrorMessage { get; private set; }

    /// <summary>
    /// Order matters here: Reset sets Instance to null, so the assignment must come after it.
    /// </summary>
    public AssetBundlePreloader() {
        Reset();
        Instance = this;
    }

    public static void ResetStaticVariables() {
        Reset();
    }

    /// <summary>
    /// Restores every static field to its start value, including clearing Instance and allowing the
    /// no-WiFi prompt to show again.
    /// </summary>
    public static void Reset() {
        Instance = null;
        IsComplete = false;
        LoadingError = false;
        BundlesToDownload = 0;
        CurrentProgress = 0;
        ProceedWithDownload = false;
        ErrorMessage = string.Empty;
        enableBackgroundDownloading = true;
        wifiDialogShown = false;
        MainBundlesToDownload = -1; // We will set this variable on demand when main bundles start downloading.
        OnboardingBundlesToDownload = -1; // We will set this variable on demand when onboarding bundles start downloading.
    }

    public static bool wifiDialogShown = false;

    /// <summary>
    /// Matches the Action shape of ImmediateDownloadBundles' errorCallback.
    /// </summary>
    private void LoadingErrorCallback() {
        LoadingError = true;
    }

    /// <summary>
    /// Matches the Action&lt;int, float&gt; shape of ImmediateDownloadBundles' progressCallback:
    /// bundles remaining, then the current file's progress.
    /// </summary>
    private void ProgressCallback(int bundlesRemaining, float progress) {
        BundlesToDownload = bundlesRemaining;
        CurrentProgress = progress;
    }

    /**
     * @brief Check for wifi status and show a warning popup if the player's device is not connected via a wifi network.
     * If the player presses OK on the popup then ProceedWithDownload is set to true, and the function exits.
     **/
    private IEnumerator WaitForDlConfirmation() {
        // Check for network status.
        ProceedWithDownload = (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork );

        // The popup's delegate sets both flags, so later calls to IssueMainBundleDownload skip the
        // prompt.
        if ( ! ProceedWithDownload) {
            ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill( "[PIG]\nNo WiFi Connection Detected.\nAre you sure you want to continue?".Loc(), "OK".Loc(), delegate {
                wifiDialogShown = true;
                ProceedWithDownload = true;
            });
        }

        // Yields one frame at a time; the coroutine does not finish until the connection check
        // passed or OK was pressed.
        while(!ProceedWithDownload) {
            yield return null;
        }
    }

    /// <summary>
    /// Starts the listed bundles by sha1 with the same manager arguments as an elevated main
    /// download, then polls until the manager stops running.
    /// </summary>
    public IEnumerator ImmediateDownloadBundles(List<BundleElement> bundlesToLoad, string[] URLs, Action errorCallback = null, Action<int, float> progressCallback = null) {
        string baseURL = URLs[0];

        var missing = new string[bundlesToLoad.Count];

        for(int i=0; i<bundlesToLoad.Count; i++) {
            missing[i] = bundlesToLoad[i].sha1;
        }

        AssetBundleManager abMgr = AssetBundleManager.Instance;
        abMgr.StartDownloadBundles(missing, System.Threading.ThreadPriority.Highest, 4, 30000, 60000);

        // Remaining count is total minus files done, e.g. 10 requested with 3 done reports 7.
        while(abMgr.IsRunning()) {
            if(progressCallback != null)
                progressCallback(missing.Length - abMgr.progressDoneFiles,
                                 abMgr.progressOneFile);

            yield return null;
        }

        string errorString = string.Empty;
        // The error message is only built when a callback was supplied; otherwise errorString
        // stays empty.
        if(abMgr.DidFail() && errorCallback != null) {
            // Treated as a disk problem when the manager reports out-of-space, or when under 25 MB
            // are free.
            if (abMgr.DidFailOutOfDiskSpace() || GARLETORNativeHelpers.Instance().GetFreeDiskSpaceMB() < 25) {
                // The size is taken over all missing bundles, onboarding and main, not just the
                // requested list.
                long size = GetFreeSpaceNeededForMissingBundles( WhichBundlesAreMissingFromCache() );
                // Adds 5% in integer arithmetic, e.g. 3,500,000 becomes 3,675,000.
                size += 5 * size / 100;
                // Divided as bytes into megabytes, e.g. 3,675,000 gives about 3.50.
                double sizeInMb = size / 1024f / 1024f;
                double roundedSizeInMb = Math.Floor(sizeInMb);
                // Rounds half up: 3.50 has a fraction of 0.50, so it shows as 4.
                if ((sizeInMb - roundedSizeInMb) >= 0.5) {
                    roundedSizeInMb += 1;
                }
                string msg = "[STRGIB=MainMenu.OutOfDiskSpace_Part1]".Loc();
                // One localized fragment of the template is swapped for another, and then its
                // placeholder is filled with the formatted megabyte figure.
                msg = msg.Replace( "[STRGIB=MainMenu.OutOfDiskSpace_Part1A]".Loc(), "[STRGIB=MainMenu.OutOfDiskSpace_Part1B]".Loc() );
                errorString = string.Format( msg, string.Format( "[STRGIB=MainMenu.OutOfDiskSpace_FormatNum]".Loc(), roundedSizeInMb ) );
                Debug.LogError(errorString);
                errorCallback();
            } else {
                errorString = "[PIG]Bad asset bundle.".Loc();
                Debug.LogError(errorString);
                errorCallback();
            }
        }

        // The final report is sent even after a failure, with 0 remaining and progress 1.0.
        if(progressCallback != null)
            progressCallback( 0, 1.0f );

        ErrorMessage = errorString;
    }

    /// <summary>
    /// When space is short, this waits on the error popup. That coroutine does not return while the
    /// popup is up, and OK resets the app.
    /// </summary>
    public IEnumerator BackgroundDownloadOnboardingBundles( GameLoader gl ) {
        List<BundleElement> missing = WhichOnboardingBundlesAreMissingFromCache();
        if (!EnoughSpaceForBundles( missing )) {
            yield return gl.StartCoroutine( CheckForBundleErrorAndShowPopup( true, false ) );
        }

        BundlesToDownload = missing.Count;
        if (missing.Count > 0) {
            // Confirmation is asked only when something is missing, before any download starts.
            yield return gl.StartCoroutine( WaitForDlConfirmation() );

            string[] missingBundles = new string[missing.Count];
            for (int i = 0; i < missing.Count; ++i) {
                missingBundles[i] = missing[i].sha1;
            }
            if (missingBundles.Length > 0) {
                AssetBundleManager.Instance.StartDownloadBundles( missingBundles, System.Threading.ThreadPriority.Highest, 4, 30000, 60000 );
                OnboardingBundlesToDownload = missing.Count;
            }

            // Prefill the cache with critical gameplay textures to avoid hitching in gameplay later.
            var p = new AntiTamperPlayerPrefPersistor(long.MinValue);
            // A stored PrefillKey preference, like a low-memory device, skips the prefill and
            // marks it complete straight away.
            bool cachePrefilled = p.HasPref(PrefillKey);
            if ( !cachePrefilled && !DeviceQualityManager.Instance.LowMemoryDevice()) {
                // Started without yielding, so the prefill runs alongside the download while this
                // coroutine returns.
                gl.StartCoroutine(CharacterPrefill());
            } else {
                CharacterPrefillComplete = true;
            }
        } else {
            CharacterPrefillComplete = true;
        }
    }

    /// <summary>
    /// Waits 10 seconds, then loads each first-battle character one at a time.
    /// </summary>
    private IEnumerator CharacterPrefill()
    {
        // Processing delay to
        // 1. give the onboarding bundles a headstart
        // 2. avoid hitches on the main thread
        yield return new WaitForSeconds(10);

        foreach (var assetPath in firstBattleCharacters) {
            var loading = true;
            // The completion callback clears the flag that the loop below waits on.
            var loadingCache = ResourceLoader.Instance.LoadAsync(assetPath, (n, b) => loading = false);
            // The airlock is disposed only after the load has completed and one more frame has
            // passed.
            using (new ResourceLoader.LoadingAirLock("AssetBundlePreload.CharacterPrefill"))
            {
                while (loading)
                {
                    yield return null;
                }

                // Await for the next frame to make sure that the loaded prefab are ready.
                yield return null;
            }
        }

        CharacterPrefillComplete = true;
    }

    /// <summary>
    /// Switches the running job to the priority and concurrency of an elevated
    /// BackgroundDownloadMainBundles call.
    /// </summary>
    public static void ElevateMainBundleDownload()
    {
        AssetBundleManager.Instance.SwitchPriority (System.Threading.ThreadPriority.Highest);
        AssetBundleManager.Instance.ChangeConcurrency (4);

    }

    /// <summary>
    /// Elevated downloads use Highest priority with 4; otherwise Normal priority with 3.
    /// MainBundlesToDownload changes only when something was missing.
    /// </summary>
    public static void BackgroundDownloadMainBundles(bool elevated) {
        if ( enableBackgroundDownloading ) {
            List<BundleElement> missing = WhichMainBundlesAreMissingFromCache();
            var missingBundles = new string[missing.Count];
            for (int i = 0; i < missing.Count; ++i) {
                missingBundles[i] = missing[i].sha1;
            }
            if ( missingBundles.Length > 0 ) {
                if (elevated) {
                    AssetBundleManager.Instance.StartDownloadBundles( missingBundles, System.Threading.ThreadPriority.Highest, 4, 30000, 60000 );
                } else {
                    AssetBundleManager.Instance.StartDownloadBundles( missingBundles, System.Threading.ThreadPriority.Normal, 3, 30000, 60000 );
                }
                MainBundlesToDownload = missing.Count;
            }
        }
    }

    /**
     * @brief Check for error in bundle manager and show a popup explaining the error;
     */
    private IEnumerator CheckForBundleErrorAndShowPopup( bool checkRoomForOnboardingBundles, bool checkRoomForMainBundles ) {
        bool showingError = false;
        AssetBundleManager abMgr = AssetBundleManager.Instance;
        // With only the main flag set, this list starts empty and receives just the main bundles.
        List<BundleElement> needsCaching = new List<BundleElement>();
        if (checkRoomForOnboardingBundles) {
            needsCaching = WhichOnboardingBundlesAreMissingFromCache();
        }
        if (checkRoomForMainBundles) {
            needsCaching.AddRange(WhichMainBundlesAreMissingFromCache());
        }
        // With neither flag set the list is empty and needs 0 MB, so only a manager failure can
        // show the popup.
        bool enoughSpace = EnoughSpaceForBundles( needsCaching );
        if( abMgr.DidFail() || !enoughSpace ) {
            // This generic text is replaced by the disk-space message when the failure is about
            // space.
            string error = "Connection Error.".Loc();
            showingError = true;
            if (abMgr.DidFailOutOfDiskSpace() || !enoughSpace) {
                // Same 5% margin and half-up rounding as ImmediateDownloadBundles, but over
                // needsCaching only.
                long size = GetFreeSpaceNeededForMissingBundles( needsCaching );
                size += 5 * size / 100;
                double sizeInMb = size / 1024f / 1024f;
                double roundedSizeInMb = Math.Floor(sizeInMb);
                if ((sizeInMb - roundedSizeInMb) >= 0.5) {
                    roundedSizeInMb += 1;
                }
                string msg = "[STRGIB=MainMenu.OutOfDiskSpace_Part1]".Loc();
                msg = msg.Replace( "[STRGIB=MainMenu.OutOfDiskSpace_Part1A]".Loc(), "[STRGIB=MainMenu.OutOfDiskSpace_Part1B]".Loc() );
                error = string.Format( msg, string.Format( "[STRGIB=MainMenu.OutOfDiskSpace_FormatNum]".Loc(), roundedSizeInMb ) );
            }
            ScreenManager
                .Instance
                .PushScreen<GenericPopupOne>()
                .FillTemp(error,
                          "OK".Loc(),
                          delegate {
                              showingError = true;
                              Utility.GameFlowHelpers.ResetApp();
                          });
        }

        // Nothing sets showingError back to false, so after an error this loop keeps waiting until
        // OK resets the app; with no error it ends at once.
        while(showingError) {
            yield return null;
        }
    }

    /// <summary>
    /// Polls the running onboarding job and updates the landing screen each frame, then once more
    /// as finished. It checks for errors before moving on to the main download.
    /// </summary>
    public IEnumerator WaitForOnboardingBundleDownloadToFinish( GameLoader gl ) {
        AssetBundleManager abMgr = AssetBundleManager.Instance;

        // Wait until either job is done, or an error occured
        while(abMgr.IsRunning()) {
            LandingScreen.Instance.UpdateOnboardingBundleProgress( false );
            yield return null;
        }

        LandingScreen.Instance.UpdateOnboardingBundleProgress( true );
        yield return gl.StartCoroutine( CheckForBundleErrorAndShowPopup( true, false ) );
        // Clears the finished onboarding job's state before IssueMainBundleDownload starts the
        // main one.
        abMgr.ResetDownloadState();
        yield return gl.StartCoroutine( IssueMainBundleDownload( gl, false, false ) );
        yield break;
    }

    public IEnumerator IssueMainBundleDownload( GameLoader gl, bool mustForce, bool startProgressTracking ) {
        List<BundleElement> missing = WhichMainBundlesAreMissingFromCache();
        // The prompt shows only if it was not already accepted, the device is off a local-area
        // network, background downloading is on, main bundles are missing and they fit on disk.
        bool shouldStart = !wifiDialogShown &&
                Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork &&
                enableBackgroundDownloading &&
                missing.Count > 0 &&
                EnoughSpaceForBundles( missing );
        if (shouldStart) {
            yield return gl.StartCoroutine( WaitForDlConfirmation() );
            EventBus.Instance.Send( new OnTutorialEvent( "BlackcombIntroductionProgress" ) );
        } else {
            EventBus.Instance.Send( new OnTutorialEvent( "BlackcombIntroductionProgressQuick" ) );
        }
        // The missing list is rebuilt here, so the space check reflects the cache after any
        // waiting above.
        if ( EnoughSpaceForBundles( WhichMainBundlesAreMissingFromCache() ) ) {
            var p = new AntiTamperPlayerPrefPersistor(long.MinValue);
            // Download is elevated when the player already has the UsedItemTutorial preference.
            bool elevated = p.HasPref(UsedItemTutorial.UsedItemPref);
            BackgroundDownloadMainBundles(elevated);
            if (startProgressTracking) {
                yield return gl.StartCoroutine(WaitForMainBundleDownloadToFinish(gl));
            }
        } else if (mustForce) {
            yield return gl.StartCoroutine( CheckForBundleErrorAndShowPopup( true, true ) );
        }
    }

    public IEnumerator WaitForMainBundleDownloadToFinish( GameLoader gl ) {
        BlackcombTutorialManager manager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        // Polls each frame until the tutorial manager is registered and its Progress is set.
        while( manager == null || manager != null && manager.Progress == null ) {
            yield return null;
            manager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        }

        // Progress is tracked only once mandatory tutorials are done; otherwise the landing screen
        // skips the main bar.
        if(manager.AreMandatoryTutorialsCompleted()) {
            AssetBundleManager abMgr = AssetBundleManager.Instance;

            if (abMgr.WasStarted()) {
                // Wait until either job is done, or an error occured
                while(abMgr.IsRunning()) {
                    LandingScreen.Instance.UpdateMainBundleProgress( false );
                    yield return null;
                }

                LandingScreen.Instance.UpdateMainBundleProgress( true );
                yield return gl.StartCoroutine(CheckForBundleErrorAndShowPopup(true, true));
            } else if (WhichMainBundlesAreMissingFromCache().Count > 0 ) {
                if (EnoughSpaceForBundles( WhichMainBundlesAreMissingFromCache() )) {
                    BackgroundDownloadMainBundles( true );
                    yield return gl.StartCoroutine( WaitForMainBundleDownloadToFinish( gl ) );
                } else {
                    yield return gl.StartCoroutine( CheckForBundleErrorAndShowPopup( true, true ) );
                }
            } else {
                LandingScreen.Instance.UpdateMainBundleProgress( true );
            }
        } else {
            LandingScreen.Instance.SkipMainBundleProgress();
        }
    }

    /// <summary>
    /// Touches the bundles first and then cleans with BUNDLE_CLEANING_TIME, two weeks in seconds.
    /// </summary>
    public void RefreshBundleTimestampsAndClean() {
        AssetBundleManager.Instance.TouchBundles();
        AssetBundleManager.Instance.CleanBundles(BUNDLE_CLEANING_TIME);
    }

    /// <summary>
    /// Integer math: 52,428,800 bytes gives 50 MB, and 50*105/100 = 52 MB must be free. Totals
    /// under 1 MB count as 0, as does an empty list.
    /// </summary>
    public static bool EnoughSpaceForBundles( List<BundleElement> missing ) {
        long free = GARLETORNativeHelpers.Instance().GetFreeDiskSpaceMB();
        long needed = GetFreeSpaceNeededForMissingBundles(missing) / 1024 / 1024;// in mb
        return needed*105/100 <= free; // we need some extra free space to replace old bundles
    }

    /// <summary>
    /// Sums each bundle's size string; TryParse leaves 0 for an unparsable value, so such bundles
    /// add nothing.
    /// </summary>
    public static long GetFreeSpaceNeededForMissingBundles( List<BundleElement> missingBundles ) {
        long totalKb = 0;

        foreach(BundleElement bundle in missingBundles) {
            long size = 0;
            bool succ = long.TryParse(bundle.size, out size);
            totalKb += size;
        }
        return totalKb;
    }

    /// <summary>
    /// Looks up each onboarding name in list order and keeps the ones whose sha1 is not cached.
    /// </summary>
    public static List<BundleElement> WhichOnboardingBundlesAreMissingFromCache() {
        List<BundleElement> missing = new List<BundleElement>();
        for(int i=0;i<onboardingBundles.Count;i++) {
            BundleElement loadedBundle = AssetsDictionary.Instance.GetBundleElementByBundleName(onboardingBundles[i]);
            if(!AssetBundleManager.Instance.IsBundleCached(loadedBundle.sha1)) {
                missing.Add(loadedBundle);
            }
        }
        return missing;
    }

    /// <summary>
    /// Every uncached bundle in the dictionary except those named in onboardingBundles; an empty
    /// list is returned while the dictionary has none.
    /// </summary>
    public static List<BundleElement> WhichMainBundlesAreMissingFromCache() {
        List<BundleElement> missing = new List<BundleElement>();
        List<BundleElement> bundles = AssetsDictionary.Instance.GetAllBundles();
        if (bundles == null) return missing; // we've been called too soon, that's okay it's still early in app start.

        for(int j=0; j<bundles.Count; j++) {
            BundleElement loadedBundle = bundles[j];
            if(!AssetBundleManager.Instance.IsBundleCached(loadedBundle.sha1)) {
                if (!onboardingBundles.Contains(loadedBundle.name)) {
                    missing.Add(loadedBundle);
                }
            }
        }
        return missing;
    }

    /// <summary>
    /// Onboarding bundles come first; the main part skips onboarding names, so no name appears
    /// twice.
    /// </summary>
    public static List<BundleElement> WhichBundlesAreMissingFromCache() {
        List<BundleElement> missing = WhichOnboardingBundlesAreMissingFromCache();
        missing.AddRange(WhichMainBundlesAreMissingFromCache());
        return missing;
    }

    public static AssetBundlePreloader Instance = null;

    /// <summary>
    /// Used both to build the onboarding download and to exclude these names from the main
    /// download.
    /// </summary>
    private static List<string> onboardingBundles = new List<string>() {
        // Core.
        "bundle_ui_core",

        // Onboarding.
        "scene_mainmenu",
        "lowrez_textures",
        "mesh_progress_truffle",
        "tex_progress_truffle",
        "scene_cocoonscene",
        "mesh_landingscreen_drizzle",
        "tex_skin_drizzle",
        "tex_landingscreen_backdrop",
        "mesh_truffle_cocoon",
        "tex_truffle_shell",
        "ui_font_icons_metal",

        // Intro tutorial.
        "mesh_head_human",
        "tex_skin_human",

        // Fox-related assets for the blackcomb intro
        "tex_props_blackcombbundle",
    };
}
