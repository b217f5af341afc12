/*
 * Tracks a per-user refresh window for recommended friends against server time. Initialize loads
 * or creates the window's start time and sets the end from a global minutes value; the start is
 * persisted as milliseconds since the Unix epoch in a JSON dictionary keyed by user id. Each
 * frame, Update moves refreshTimeState from waiting to ready while server time is inside the
 * window, and to expired once it passes the end. Each transition calls onTimerReady or
 * onTimerExpired once. Initialize must be called first, and calling it again after expiry starts a
 * new window.
 */
using Lornetro;
using common.x.persistence;

using online.common.services;
using online.common.services.photon;
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class RecommendedRefreshTimer : MonoBehaviour
{
    /// <summary>
    /// Persistence key for the start-time dictionary, built from a fixed string.
    /// </summary>
    public byte[] USERID_REFRESH_START_TIME = Encoding.UTF8.GetBytes(AuthenticatePhotonClientResponse.StopAllConnections("", 6711));
    private DateTime startTime;
    private DateTime endTime;
    public Action onTimerExpired;
    public Action onTimerReady;
    readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToUniversalTime();
    [HideInInspector]
    public int refreshTimeState; //0 for not init, 1 for waiting, 2 for ready, 3 for expire
    private PlayerPrefsPersistor _persistor;
    private string userId;  

    public void Initialize()
    {
        _persistor = new PlayerPrefsPersistor();
        userId = BlackcombOnlineManager.Instance.LoginUserId;

        //need to be ready, and start refresh state
        if (refreshTimeState.Equals(0))
        {
            //check if there is already a saved timer
            string timeString = Load(USERID_REFRESH_START_TIME);
            // For example, a stored "1000000" becomes the epoch plus 1000 seconds.
            if (timeString != null)
            {
                var timeSpan = TimeSpan.FromMilliseconds(Convert.ToDouble(timeString));
                startTime = _epoch.Add(timeSpan);
            }
            else
            {
                SetNewStartTime();
            }
        }

        //expire
        if (refreshTimeState.Equals(3))
        {
            SetNewStartTime();
        }

        // States 1 and 2 skip both branches above, so a repeated Initialize keeps the start time
        // and only recomputes the end. With a refresh time of 60 and a start of 12:00, the end is
        // 13:00 server time.
        endTime = startTime.AddMinutes(Lornetro.GlobalVars.RecommendedFriendRefreshTime);

        //wait
        refreshTimeState = 1;
    }

    private void SetNewStartTime()
    {
        startTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.Value;
        double startTimeMs = GetTimeMs(startTime);
        Save(USERID_REFRESH_START_TIME, startTimeMs.ToString());
    }

    private void Update()
    {
        CheckSaleState();
    }

    private void CheckSaleState()
    {
        // Before Initialize and after expiry, nothing is checked until Initialize runs again.
        if (refreshTimeState == 3 || refreshTimeState == 0) return;

        var serverTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.Value;

        //reset timer
        if (serverTime > endTime && refreshTimeState != 3)
        {
            refreshTimeState = 3;

            if (onTimerExpired != null)
            {
                onTimerExpired();
            }
        }

        // Before the start time, the state stays 1. This branch cannot follow the expiry branch in
        // the same call, because a serverTime past endTime fails this test.
        if (refreshTimeState != 2 && serverTime <= endTime && serverTime >= startTime)
        {
            refreshTimeState = 2;

            if (onTimerReady != null)
            {
                onTimerReady();
            }
        }
    }

    private string Load(byte[] key)
    {
        byte[] bytes = _persistor.Load(key);
        if (bytes != null)
        {
            var loadedDict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(bytes));
            string value;
            if (loadedDict.TryGetValue(userId, out value))
            {
                return value;
            }
        }
        // Null when nothing is stored or the user has no entry, which makes Initialize start a new
        // window.
        return null;
    }

    private void Save(byte[] key, string time)
    {
        // Reads the whole dictionary back first, so other users' saved start times are kept when
        // this user's entry is written.
        byte[] bytes = _persistor.Load(key);
        var savedDict = new Dictionary<string, string>();
        if (bytes != null)
        {
            savedDict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(bytes)) ?? new Dictionary<string, string>();
        }
        savedDict[userId] = time;

        string jsonToSave = JsonFx.Json.JsonWriter.Serialize(savedDict);
        byte[] bytesToSave = Encoding.UTF8.GetBytes(jsonToSave);
        _persistor.Save(key, bytesToSave);
    }

    private double GetTimeMs(DateTime dateTime)
    {
        var resetTimeTicks = dateTime.Subtract(_epoch);
        return resetTimeTicks.TotalMilliseconds;
    }
}
