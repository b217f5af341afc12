// Stand-in for Fyber's (SponsorPay's) SponsorPayPlugin: no ad network is reached; starting is accepted and logged and
// hands back the session's credentials token.
using System;

public class SponsorPayPlugin
{
	public void EnableLogging(bool shouldEnableLogging)
	{
		Console.WriteLine("[Fyber] logging {0}", shouldEnableLogging ? "on" : "off");
	}

	public string start(string appId, string userId, string securityToken)
	{
		Console.WriteLine("[Fyber] started app {0} for user {1}", appId, userId);
		return appId + "/" + userId;
	}
}
