/*
 * Holds shared helpers for daily challenges. DailyChallenges reports whether the feature is
 * enabled, based on a remote variable, and whether a challenge's goto type is switched on in a
 * fixed table. DailyChallengesTimer reads the current time from the server-projected clock and
 * falls back to the device's UTC clock. From that it derives the next UTC midnight and the minutes
 * left until then, which DailyPanel uses for its countdown.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using blackcomb.client;
using blackcomb.common.services.dailyChallenges;
using TalviNia.Analytics;
using UnityEngine;
using DG.Tweening;
using online.common.services.photon;
using PathologicalGames;

public class DailyChallenges
{
    private static Dictionary<string, bool> gotoTypeAvailability;

    /// <summary>
    /// True only when the remote-variable manager singleton exists, has initialized, and the
    /// looked-up variable's text parses as true.
    /// </summary>
    public bool IsDailyChallengeEnabled
    {
        get
        {
            var leanPlumTesterVar = LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", 8065)];
            var isLeanplumTester = false;
            // Text that cannot be parsed leaves isLeanplumTester false, so the feature stays
            // disabled.
            bool.TryParse(leanPlumTesterVar.valueString, out isLeanplumTester);
            return (Singleton<LeanplumManager>.Exists && Singleton<LeanplumManager>.Instance.initialized && isLeanplumTester);
        }
    }

    /// <summary>
    /// Returns true only when challengeDict has the goto key, its value is non-null, and the table
    /// maps that value to true. A missing key, a null value, an unknown type or a type mapped to
    /// false all give false. challengeDict itself must not be null.
    /// </summary>
    public static bool IsGotoAvailable(Dictionary<string, string> challengeDict)
    {
        string gotoType;
        if (challengeDict.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 7316), out gotoType))
        {
            if (gotoType != null)
            {
                // Built once on first use and kept in a static field shared by every later call.
                if (gotoTypeAvailability == null)
                {
                    // One entry maps to false, which behaves the same as a type that is absent
                    // from the table.
                    gotoTypeAvailability = new Dictionary<string, bool>
                    {
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 5693), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 5991), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6501), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6572), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 8535), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6523), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6711), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6567), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 8279), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 7018), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6740), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 8655), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 9428), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 6477), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 8443), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 5930), true },
                        { AuthenticatePhotonClientResponse.StopAllConnections("", 7663), false },
                    };
                }

                bool isAvailable;
                if (gotoTypeAvailability.TryGetValue(gotoType, out isAvailable))
                {
                    if (isAvailable)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        return false;
    }
}

public static class DailyChallengesTimer
{
    public static DateTime LocalUtcNow()
    {
        // Uses the server-projected time when the provider has one, otherwise the device's UTC
        // clock.
        return BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime ?? DateTime.UtcNow;
    }

    public static DateTime LocalMidnightUtc()
    {
        // Date truncates to midnight and one day is added, giving the start of the next day. For
        // example, a time of 18:30 gives a midnight 330 minutes ahead.
        return (BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime ?? DateTime.UtcNow).Date.AddDays(1.0);
    }

    public static double TimeRemainingMin
    {
        get
        {
            // Each helper reads the clock separately, so the two reads can be a moment apart.
            var timeRemaining = LocalMidnightUtc() - DailyChallengesTimer.LocalUtcNow();
            return timeRemaining.TotalMinutes;
        }
    }
}
