/*
 * Holds per-device analytics state and stores it in PlayerPrefs as a signed string. WriteSavedData
 * and LoadSavedData build the same key from the Leanplum namespace, a fixed prefix and the device
 * id, cut to 28 UTF-8 bytes. That key is both the PlayerPrefs entry name and the signing key, so
 * both methods must keep building it the same way. Loading falls back to fresh data when nothing
 * is stored and throws when the signature does not verify.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using online.client.bootstrap;

public class LornetroAnalyticsData  {
    private const string SAVED_DATA_PREFIX = "analyticsdata";
    /// <summary>
    /// Upper bound in UTF-8 bytes for the PlayerPrefs key, enforced through LimitByteLength.
    /// </summary>
    private const int KEY_LENGTH = 28;

    private string deviceID;

    /// <summary>
    /// Persisted snapshot of the player's last session, spend and PvP totals; it is the object
    /// signed and recovered as a whole.
    /// </summary>
    public class SavedData {
        public string lastPlayedDifficulty;
        public string lastPlayedWorldName;
        public int lastPlayedWorldNumber;
        public string lastPlayedLocationName;
        public int lastPlayedLocationNumber;
        public string lastPlayedQuestName;
        public int lastPlayedQuestNumber;
        public string lastPlayedGameMode;
        public string lastPlayedBattleIdentifier;

        public bool lastPlayedIsFirstPlay;
        public bool lastPlayedIsCleared;
        public int lastPlayedRound;

        public float lifetimeSpend;
        public int pvpHighestRank;
        public int pvpHighestDivision;
        public int pvpHighestVictoryPoints;
        public int pvpAttackWins;
        public int pvpAttackLosses;
        public int pvpAttackTotal;
        public int pvpDefendWins;
        public int pvpDefendLosses;
        public int pvpDefendTotal;
        public int pvpAttackDraws;
        public int pvpDefendDraws;

        /// <summary>
        /// Sets of ids already seen, so each tutorial event or challenge can be checked by id
        /// without duplicates.
        /// </summary>
        public HashSet<string> tutorialEventsTriggered = new HashSet<string>();
        public HashSet<string> dailyChallengesCompleted = new HashSet<string>();
        public HashSet<string> dailyChallengesClaimed = new HashSet<string>();
        public HashSet<string> missionChallengesCompleted = new HashSet<string>();
        public HashSet<string> missionChallengesClaimed = new HashSet<string>();
    }

    public class PlayerPVPData {
        public int rank;
        public int division;
        public int victoryPoints;
        public int streakCount;
    }

    public SavedData savedData = new SavedData();
    public PlayerPVPData playerPVPData = new PlayerPVPData();

    public LornetroAnalyticsData(string leanplumDeviceID) {
        deviceID = leanplumDeviceID;
    }

    public void WriteSavedData() {
        string key = LimitByteLength(LeanplumVariablesInitializer.VARIABLE_NAME_SPACE + SAVED_DATA_PREFIX + deviceID, KEY_LENGTH);
        // The stored value is the signed form of savedData, with the key itself passed in as the
        // signing key.
        PlayerPrefs.SetString(key, TamperProofingClientHelper.Sign(savedData, key));
    }

    public void LoadSavedData() {
        string key = LimitByteLength(LeanplumVariablesInitializer.VARIABLE_NAME_SPACE + SAVED_DATA_PREFIX + deviceID, KEY_LENGTH);
        string signedAnalyticsData = PlayerPrefs.GetString(key, string.Empty);
        // No stored entry, for example on first launch, starts from a new SavedData and does not
        // throw.
        if (string.IsNullOrEmpty(signedAnalyticsData)) {
            savedData = new SavedData();
        }
        else if (TamperProofingClientHelper.TryRecover(signedAnalyticsData, key, out savedData) == false) {
            // A stored value that fails to recover stops loading with an exception instead of
            // using the data.
            throw new Exception(ErrorMessages.INVALID_ANALYTICS_RECEIPT);
        }
    }

    /// <summary>
    /// Drops characters from the end until the UTF-8 byte count fits, so multi-byte characters are
    /// never counted as one byte. For example, "abc" with maxLength 2 checks "abc" (3 bytes), then
    /// returns "ab" (2 bytes). Empty input, or a first character already over the limit, returns
    /// String.Empty.
    /// </summary>
    public static string LimitByteLength(string input, int maxLength) {
        for (int i = input.Length - 1; i >= 0; i--) {
            if (System.Text.Encoding.UTF8.GetByteCount(input.Substring(0, i + 1)) <= maxLength) {
                return input.Substring(0, i + 1);
            }
        }
        return String.Empty;
    }
}
