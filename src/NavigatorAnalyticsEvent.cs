/*
 * Data holder for one analytics request: endpoint, version, payload records, size and result
 * callbacks.
 */
using System;
using System.Collections.Generic;

public class NavigatorAnalyticsEvent
{
	public string version;
	public string endpoint;
	public List<Dictionary<string,object>> payload;
	public int size;
	public Action<string,NavigatorAnalyticsEvent> onCallSuccess;
	public Action<string,NavigatorAnalyticsEvent> onCallFailure;
}
