// Stand-in for the Google Analytics plugin for Unity's GoogleAnalyticsV4 component: sessions, events, screens and
// exceptions are accepted and logged, nothing is sent.
using System;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public enum DebugMode
	{
		ERROR,
		WARNING,
		INFO,
		VERBOSE,
	}

	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string productName;
	public string bundleIdentifier;
	public string bundleVersion;
	public bool UncaughtExceptionReporting;
	public bool sendLaunchEvent;
	public int dispatchPeriod;
	public DebugMode logLevel = DebugMode.WARNING;

	private bool initialized;

	public void Init()
	{
		initialized = true;
		Log("Init {0} {1} {2}", productName, bundleIdentifier, bundleVersion);
	}

	public void StartSession()
	{
		Log("StartSession");
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Log("LogEvent {0} {1} {2} {3}", eventCategory, eventAction, eventLabel, value);
	}

	public void LogScreen(string title)
	{
		Log("LogScreen {0}", title);
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		Log("LogException fatal={0} {1}", isFatal, exceptionDescription);
	}

	public static void ResetStaticVariables()
	{
	}

	private void Log(string format, params object[] args)
	{
		// Every call is written whatever logLevel says, even before Init, whereas the plugin
		// filters its own log messages by logLevel.
		Console.WriteLine("[GoogleAnalyticsV4] " + (initialized ? "" : "(not initialised) ") + string.Format(format, args));
	}
}
