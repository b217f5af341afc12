/*
 * Wraps the GoogleAnalyticsV4 plugin on a single persistent GameObject and sends app state,
 * tutorial, screen and error events to it. Create stores the tracking codes and app version in
 * static fields, then adds this component once; Unity runs Awake during AddComponent, so those
 * fields must already be set when Awake reads them. Awake configures and starts the plugin, then
 * hooks the Unity log, tutorial events and screen pushes. Errors and exceptions are sent only the
 * first time their message and filtered stack trace are seen.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Lornetro.Events;
using online.common.bootstrap.errorreporting;

/// <summary>
/// This class is a wrapper to interact with GoogleAnalyticsV4
/// </summary>

public class LornetroGoogleAnalytics : MonoBehaviour
{
    private static string androidTrackingCode = null;
    private static string iosTrackingCode;
    private static string appVersion;

    private static LornetroGoogleAnalytics instance;

    public static LornetroGoogleAnalytics Instance => instance;

    private static GameObject context;
    public static GameObject Context => context;

    private GoogleAnalyticsV4 plugin;

    //Store offending log messages (used to make sure duplicate error are not reported) 
    List<string> exceptions = new List<string>();

    /// <summary>
    /// Clears the static configuration and the instance reference so the next Create builds a new
    /// GameObject; it does not destroy the existing one.
    /// </summary>
    public static void ResetStaticVariables() {
        androidTrackingCode = string.Empty;
        iosTrackingCode = string.Empty;
        appVersion = string.Empty;
        instance = null;
        context = null;
    }

    public static void Create (string androidTrackingCode, string iosTrackingCode, string appVersion)
    {
        LornetroGoogleAnalytics.androidTrackingCode = androidTrackingCode;
        LornetroGoogleAnalytics.iosTrackingCode = iosTrackingCode;
        LornetroGoogleAnalytics.appVersion = appVersion;

        // Later calls only overwrite the stored codes and version; an instance that already exists
        // is not configured again.
        if(instance == null)
        {
            //Create Game Object
            context = new GameObject("GoogleAnalytics");
            instance = context.AddComponent<LornetroGoogleAnalytics>();
        }
    }

    /// <summary>
    /// Start Google Analytics
    /// </summary>
    private void Awake()
    {
        // Keeps the analytics object alive across scene loads.
        DordaLia.NFDontDestroyOnLoadObjects.AddObject(context);

        //Add GoogleAnalyticsV4 component
        plugin = context.AddComponent<GoogleAnalyticsV4>();
        if (plugin == null)
        {
            GARLETORDebug.LogError("GoogleAnalyticsV4 failed to be created");
            return;
        }

        //Instance settings
        plugin.androidTrackingCode = androidTrackingCode;
        plugin.IOSTrackingCode = iosTrackingCode;
        // The other-platform slot reuses the Android tracking code.
        plugin.otherTrackingCode = androidTrackingCode;
        plugin.productName = Application.productName;
        plugin.bundleIdentifier = Application.identifier;
        plugin.bundleVersion = appVersion;
        plugin.UncaughtExceptionReporting = true;
        plugin.sendLaunchEvent = true;
        plugin.dispatchPeriod = 30;
        plugin.logLevel = GoogleAnalyticsV4.DebugMode.ERROR;

        //Kick off Google Analytics
        plugin.Init();
        // Init must come before StartSession; the settings above must be set first because Init
        // reads them.
        plugin.StartSession();

        Application.logMessageReceived += HandleLog;

        // Subscriptions depend on what already exists: with no EventBus or ScreenManager yet,
        // those events are never hooked by this instance.
        if(EventBus.Exists) {
            EventBus.Instance.AddListener<OnTutorialEvent>(OnTutorialEvent);
        }
        if (ScreenManager.Instance != null) {
            ScreenManager.Instance.ScreenPushed += HandleScreenPushed;
            // Logs the screen already on top, since no push event will report it.
            HandleScreenPushed();
        }
    }

    void OnDestroy () {
        if (EventBus.Exists) {
            EventBus.Instance.RemoveListener<OnTutorialEvent>(OnTutorialEvent);
        }
        if (ScreenManager.Instance != null) {
            ScreenManager.Instance.ScreenPushed -= HandleScreenPushed;
        }
    }

    void OnApplicationPause (bool isPaused) {
        if (isPaused) {
            // Pause and resume are both logged under the "ApplicationState" category, with the
            // values "pause" and "active".
            plugin.LogEvent("ApplicationState", "pause", string.Empty, 0);
        }
        else {
            plugin.LogEvent("ApplicationState", "active", string.Empty, 0);
        }
    }

    void OnTutorialEvent (object sender, OnTutorialEvent args) {
        string id = args.tutorialId;
        // Tutorial events with a null or empty id are dropped.
        if (!string.IsNullOrEmpty (id)) {
            plugin.LogEvent ("Tutorial", id, string.Empty, 0);
        }
    }

    void HandleScreenPushed () {
        UIScreen topScreen = ScreenManager.Instance.GetTopScreen ();
        plugin.LogScreen (topScreen.name);
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            // Exceptions are reported as fatal and Error logs as non-fatal; other log types never
            // reach this point.
            bool isFatal = type == LogType.Exception ? true : false;
            //Only report first instance of each exception.
            string stackTraceCrC = ErrorLog.GenerateStackTraceCrC(stackTrace).ToString();
            string filteredStackTrace = FilterStackTrace(stackTrace);
            // The hash for removing duplicates uses the message and the filtered trace, so the
            // same error from different argument values or offsets counts once.
            string messageId = GetMd5Hash(logString + filteredStackTrace);
            if (!exceptions.Contains(messageId))
            {
                // The sent text begins with the stack trace CRC, then the message, then the
                // filtered frames on one line.
                plugin.LogException(stackTraceCrC + ":" + logString + "\n" + filteredStackTrace, isFatal);
                // Ids are kept for the life of the component, so a repeated error is never sent
                // twice while this object lives.
                exceptions.Add(messageId);
            }
        }
    }

    //strip out parenthesis and everything inside to make Exceptions more unqiue when comparing multiple exceptions
    private string FilterStackTrace(string stackTrace)
    {
        if (string.IsNullOrEmpty(stackTrace))
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder(255);
        string[] lines = stackTrace.Split('\n');
        foreach (string line in lines)
        {
            int openParens = line.IndexOf('(');
            if (openParens >= 0)
            {
                string sub = line.Substring(0, openParens).Trim();
                if (string.IsNullOrEmpty(sub))
                {
                    continue;
                }

                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(sub);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, two for each of the 16
    /// hash bytes.
    /// </summary>
    private string GetMd5Hash(string input)
    {
        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] bytes = md5.ComputeHash(ASCIIEncoding.UTF8.GetBytes(input));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            sb.Append(bytes[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
