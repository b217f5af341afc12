/*
 * Keeps the player's audio, notification, language and quality settings, per-map world indexes and
 * rate-app popup timing in PlayerPrefs. The constructor loads every stored value, and volume
 * changes are pushed straight to the AudioManager. SaveSettings writes the values back and applies
 * the language to the LocManager. The rate popup compares the last time it was shown with the
 * server's projected time against a seven-day threshold.
 */
using System;
using System.Globalization;
using online.client.services.healthcheck;
using TalviNia;
using UnityEngine;

public partial class SettingsService
{
    private AudioManager aManager;
    private LocManager locManager;

    #region Keys and default values
    private const string SFX_KEY = "SETTINGS_SFXVOL";
    private float sfxVol;

    private const string MUSIC_KEY = "SETTINGS_MUSICVOL";
    private float musicVol;

    private const string PUSH_NOTIFICATIONS_KEY = "SETTINGS_PUSHNOTIFICATIONS";
    private const string BATTLE_NOTIFICATIONS_KEY = "SETTINGS_BATTLENOTIFICATIONS";
    private const string QUALITY_KEY = "SETTINGS_QUALITY";
    private const string LANGUAGE_KEY = "SETTINGS_LANGUAGE";
    private const string HOME_LAST_WORLD_KEY = "HOME_LASTWORLD";
    private const string LAST_TIME_RATE_APP = "RATE_APP";
    private const string LAST_TIME_RATE_APP_SANITIZED = "RATE_APP_SANITIZED";
    /// <summary>
    /// Static and public, so it can be changed from outside, but the constructor and
    /// ResetStaticVariables both set it back to seven days.
    /// </summary>
    public static TimeSpan rateAppTimeSpanThreshold = new TimeSpan(7, 0, 0, 0);
    #endregion

    /// <summary>
    /// Null until LoadLastTimeRateAppInfo runs; while null, TimeSinceLastRatePopup returns zero.
    /// </summary>
    private DateTime? lastTimeShown;

    public IServerDateTimeProvider ServerDateTimeProvider;

    public SettingsService(AudioManager aManager, LocManager locManager)
    {
        this.aManager = aManager;
        this.locManager = locManager;
        ServerDateTimeProvider = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider;
        // Reset on every construction, which discards any earlier change to the static threshold.
        rateAppTimeSpanThreshold = new TimeSpan(7, 0, 0, 0);
        LoadStoredSettings();
    }

    #region Properties
    public float SfxVol
    {
        get { return sfxVol; }

        set
        {
            sfxVol = value;
            // Each volume setter pushes both volumes. During loading, setting SfxVol first briefly
            // sends musicVol as 0 until the next line sets MusicVol.
            OnVolumeChanged();
        }
    }

    public float MusicVol
    {
        get { return musicVol; }

        set
        {
            musicVol = value;
            OnVolumeChanged();
        }
    }

    public bool PushNotifications { get; set; }
    
    public bool BattleNotifications { get; set; }
    #endregion

    public void SaveWorldRotation(int lastWorldIndex, SpaceMapType type)
    {
        string key = CreateSpaceMapKey(type);
        PlayerPrefs.SetInt(key, lastWorldIndex);
    }

    public int LoadWorldRotation(SpaceMapType type)
    {
        string key = CreateSpaceMapKey(type);

        // Returns 0 when nothing has been saved for this map type.
        return PlayerPrefs.GetInt(key);
    }

    private string CreateSpaceMapKey(SpaceMapType spaceMapType)
    {
        // The enum's name is appended, so each SpaceMapType value gets its own key.
        return HOME_LAST_WORLD_KEY + spaceMapType;
    }

    #region RateApp Popup
    public TimeSpan TimeSinceLastRatePopup
    {
        get
        {
            // If either time is missing, the result is zero, which never exceeds the threshold, so
            // the popup is not due.
            if (lastTimeShown.HasValue && ServerDateTimeProvider.ProjectedServerTime.HasValue)
            {
                return ServerDateTimeProvider.ProjectedServerTime.Value - lastTimeShown.Value;
            }

            return TimeSpan.Zero;
        }
    }

    public bool IsTimeToShowRatePopup
    {
        get
        {
            return TimeSinceLastRatePopup > rateAppTimeSpanThreshold;
        }
    }

    /// <summary>
    /// Runs its rewrite only once per install, guarded by the sanitized flag. A stored value that
    /// parses with the current culture is re-saved in the fixed Constants culture. An unparseable
    /// value is replaced by a far-later date, which keeps the elapsed time negative so the popup
    /// stays off.
    /// </summary>
    private void SanitizeDates()
    {
        if (PlayerPrefs.GetInt(LAST_TIME_RATE_APP_SANITIZED, 0) == 0)
        {
            var prefsDate = PlayerPrefs.GetString(LAST_TIME_RATE_APP, string.Empty);

            if (prefsDate != string.Empty)
            {
                DateTime result;

                if (!DateTime.TryParse(prefsDate, out result))
                {
                    result = new DateTime(2100, 1, 1).ToUniversalTime();
                }

                PlayerPrefs.SetString(LAST_TIME_RATE_APP, result.ToString(new CultureInfo(Constants.CULTUREINFO)));
            }

            PlayerPrefs.SetInt(LAST_TIME_RATE_APP_SANITIZED, 1);
        }
    }
    #endregion

    private void LoadStoredSettings()
    {
        SfxVol = PlayerPrefs.GetFloat(SFX_KEY, 1);
        MusicVol = PlayerPrefs.GetFloat(MUSIC_KEY, 1);

        // Set true by default.
        PushNotifications = PlayerPrefs.GetInt(PUSH_NOTIFICATIONS_KEY, 1) == 1 ? true : false;
        // Unlike push notifications, battle notifications default to off, because a missing key
        // reads as 0.
        BattleNotifications = PlayerPrefs.GetInt(BATTLE_NOTIFICATIONS_KEY, 0) == 1 ? true : false;

        // Language and quality are stored as ints and cast back to their enums.
        Language = (LanguageCode)PlayerPrefs.GetInt(LANGUAGE_KEY, (int)LanguageCode.EN);

        Quality = (QUALITY)PlayerPrefs.GetInt(QUALITY_KEY, (int)QUALITY.Quality1);

        LoadLastTimeRateAppInfo();
    }

    private void LoadLastTimeRateAppInfo()
    {
        SanitizeDates();

        var info = new CultureInfo(Constants.CULTUREINFO);
        // Used as a sentinel rather than a current time: it becomes the default string returned
        // when no rate-app value is stored.
        var date = new DateTime(1970, 1, 1);

        var utcNowDate = date.ToUniversalTime();
        var utcNowStr = utcNowDate.ToString(info);

        var value = PlayerPrefs.GetString(LAST_TIME_RATE_APP, utcNowStr);

        // A match with the sentinel means no value had been stored, so the current UTC time is
        // saved. The popup then waits a full threshold from first launch.
        if (value.CompareTo(utcNowStr) == 0)
        {
            //this is the first time we're starting the app
            value = DateTime.UtcNow.ToString(info);
            PlayerPrefs.SetString(LAST_TIME_RATE_APP, value);
        }

        // Parsed with the same fixed culture used to write it, so the format stays consistent
        // across device locales.
        lastTimeShown = DateTime.Parse(value, info);
    }

    private void ApplySettings()
    {
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetFloat(SFX_KEY, SfxVol);
        PlayerPrefs.SetFloat(MUSIC_KEY, MusicVol);

        int boolToInt = Convert.ToInt32(PushNotifications);
        PlayerPrefs.SetInt(PUSH_NOTIFICATIONS_KEY, boolToInt);

        boolToInt = Convert.ToInt32(BattleNotifications);
        PlayerPrefs.SetInt(BATTLE_NOTIFICATIONS_KEY, boolToInt);

        PlayerPrefs.SetInt(LANGUAGE_KEY, (int)Language);
        PlayerPrefs.SetInt(QUALITY_KEY, (int)Quality);
        // Only the language is applied here; the volumes were already applied through their
        // setters.
        locManager.currentLanguageCode = Language;
    }

    private void ClearAll()
    {
        PlayerPrefs.DeleteKey(SFX_KEY);
        PlayerPrefs.DeleteKey(MUSIC_KEY);
        PlayerPrefs.DeleteKey(PUSH_NOTIFICATIONS_KEY);
        PlayerPrefs.DeleteKey(BATTLE_NOTIFICATIONS_KEY);
        PlayerPrefs.DeleteKey(QUALITY_KEY);
        PlayerPrefs.DeleteKey(LANGUAGE_KEY);
        PlayerPrefs.DeleteKey(LAST_TIME_RATE_APP);
    }

    private void OnVolumeChanged()
    {
        aManager.SFXVolume = SfxVol;
        aManager.MusicVolume = MusicVol;
    }

    public static void ResetStaticVariables()
    {
        rateAppTimeSpanThreshold = new TimeSpan(7, 0, 0, 0);
    }

    public void RatePopUpShown()
    {
        // Requires the projected server time to have a value, because .Value on an empty nullable
        // throws InvalidOperationException.
        lastTimeShown = ServerDateTimeProvider.ProjectedServerTime;
        PlayerPrefs.SetString(LAST_TIME_RATE_APP, lastTimeShown.Value.ToString(new CultureInfo(Constants.CULTUREINFO)));
    }

    public void DisableRatePopUp()
    {
        // A far-later date makes the server time minus lastTimeShown negative, so
        // IsTimeToShowRatePopup stays false.
        DateTime utcNowDate = new DateTime(2100, 01, 01).ToUniversalTime();
        lastTimeShown = utcNowDate;

        PlayerPrefs.SetString(LAST_TIME_RATE_APP, utcNowDate.ToString(new CultureInfo(Constants.CULTUREINFO)));
    }
}
