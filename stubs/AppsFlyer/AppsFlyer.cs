// Stand-in for the AppsFlyer Unity SDK's AppsFlyer: settings and events are accepted and logged, nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
	public static void init(string devKey)
	{
		Console.WriteLine("[AppsFlyer] init");
	}

	public static void setGCMProjectNumber(string projectNumber)
	{
		Console.WriteLine("[AppsFlyer] setGCMProjectNumber {0}", projectNumber);
	}

	public static void setAppID(string appId)
	{
		Console.WriteLine("[AppsFlyer] setAppID {0}", appId);
	}

	public static void setCurrencyCode(string currencyCode)
	{
		Console.WriteLine("[AppsFlyer] setCurrencyCode {0}", currencyCode);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(pair => pair.Key + "=" + pair.Value));
		Console.WriteLine("[AppsFlyer] trackRichEvent {0} {{{1}}}", eventName, values);
	}
}
