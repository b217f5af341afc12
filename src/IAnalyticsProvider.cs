using System.Collections.Generic;

/// <summary>
/// An analytics service that the game's analytics report to (events, user attributes, funnel states).
/// </summary>
public interface IAnalyticsProvider
{
	void TrackEvent(string eventName, double value, string info, IDictionary<string, object> parameters);

	void SetUserAttributes(IDictionary<string, object> attributes);

	void AdvanceTo(string state, string info, IDictionary<string, object> parameters);

	void FlushEvents();

	void ForceFlushEvents();
}
