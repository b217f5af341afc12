/*
 * Tracks which in-game items, fragments, difficulties, secret locations, challenges and PvP
 * screens the player has or hasn't seen, and schedules local Android push notifications. The state
 * lives in the in-game notifications client that Initialize fetches. Most mutators forward to that
 * client and then call SaveNotifications, which writes every value to the anti-tamper player prefs
 * under fixed keys that LoadNotifications reads back. Initialize must run before anything else,
 * because it wires the clients and prefs, restores the saved state and cancels pushes left from
 * before. When the app pauses, the stamina, secret location and PvP pushes are scheduled and their
 * ids saved; on resume they are cancelled.
 */
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.client.services.challenges;

using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.inventory;
using Lornetro;
using common.x.persistence;
using common.x.systemex;
using DordaLia;
using online.common.services.itemtx;
using Prime31;
using TalviNia;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A singleton reached through Instance; the static BattleEndNotification reads Instance's
/// settings, so it too depends on Initialize having run.
/// </summary>
public class NotificationService : Singleton<NotificationService>
{
    /// <summary>
    /// 24 * 60 * 60 = 86400 seconds, the smallest gap ScheduleSecretNodesNotifications leaves
    /// between two secret location unlock pushes.
    /// </summary>
    private const float SECONDS_BETWEEN_UNLOCK_NOTIFICATIONS = 24 * 60 * 60; // 24 hours 

    // The item def tags whose new items the screens mark as seen (tag names as the item tx data has them).
    public const string NonRefreshingContentTag = "Fragments";

    /// <summary>
    /// Nested static classes that only give a dotted path to constant tag strings, e.g.
    /// Notifications.Gameplay.Categories.Inventory.Runes.UPGRADE.
    /// </summary>
    public static class Notifications
    {
        public static class Gameplay
        {
            public static class Categories
            {
                public static class Inventory
                {
                    public static class Echos
                    {
                        public const string UPGRADE = "Echoes";
                    }

                    public static class Runes
                    {
                        public const string UPGRADE = "Runes";
                    }
                }
            }
        }
    }
    private SettingsService _settingsService;
    /// <summary>
    /// Holds nearly all notification state; every query and update below goes through it, so it
    /// must be set by Initialize before any other call.
    /// </summary>
    public BlackcombInGameNotificationsClient _inGameNotifClient;
    private BlackcombQuestClient _questClient;
    private ChallengesClient _challengesClient;
    private AntiTamperPlayerPrefPersistor _playerPrefs;
    /// <summary>
    /// The PvP period for which a push was last scheduled; it is persisted so a restart within the
    /// same period doesn't schedule a second PvP push.
    /// </summary>
    private int lastNotifiedPvpPeriod;

    /// <summary>
    /// Starts true and is overwritten in Initialize from the PushNotifications setting;
    /// ScheduleLocalPushNotification drops every request while it is false.
    /// </summary>
    private bool localNotificationsEnabled=true;
    public bool LocalNotificationsEnabled
    {
        get { return localNotificationsEnabled; }
    }

    // Keep track of previously pushed notifications so we can cancel them
    private List<int> latestPushedNotificationIds = new List<int>();
    /// <summary>
    /// Starts at the epoch so the first ScheduleS15Notification call never matches it; it is kept
    /// only in memory, not in the player prefs.
    /// </summary>
    private DateTime lastScheduledPushTimeS15 = DateTimeEx.Epoch;
    public event System.Action OnSecretLocationUpdate;
    public event System.Action onDailyChallengeNotificationUpdate;
    public event System.Action onAchievementNotificationUpdate;
    public event System.Action onMissionNotificationUpdate;
    public event System.Action onPvpRewardTabSeen;
    public event System.Action<bool> onPvpDefenseHistoryDeltaSeen;
    public event System.Action<SimWorldDefinition> onWorldSetup;

    /// <summary>
    /// Hides the base member with new and hands the reset to the Singleton base, clearing the
    /// static instance.
    /// </summary>
    public static new void ResetStaticVariables()
    {
        Singleton<NotificationService>.SingletonResetStaticVariables();  
    }

    /// <summary>
    /// The order matters: the clients and prefs are fetched before LoadNotifications, which reads
    /// _playerPrefs and writes into _inGameNotifClient and would hit null otherwise;
    /// CancelPushNotifications runs after the load so the ids saved by the previous session are the
    /// ones cancelled.
    /// </summary>
    public void Initialize(SettingsService settingsService)
    {
        NFDontDestroyOnLoadObjects.AddObject(gameObject);
        _settingsService = settingsService;
        SetLocalNotifications(settingsService.PushNotifications);
        _inGameNotifClient = BlackcombOnlineManager.Instance.Client.InGameNotificationsClient;
        _questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
        _challengesClient = BlackcombOnlineManager.Instance.Client.ChallengesClient;
        _playerPrefs = BlackcombOnlineManager.Instance.PlayerPrefs;
        LoadNotifications();
        CancelPushNotifications();
    }

    /// <summary>
    /// Vibrates the device only when battle notifications are enabled in the settings; throws if
    /// Initialize hasn't set _settingsService.
    /// </summary>
    public static void BattleEndNotification()
    {
        if (!Instance._settingsService.BattleNotifications) return;
        Handheld.Vibrate();
    }

    /// <summary>
    /// Writes nothing before Initialize has set the client, and nothing without prefs; the keys
    /// must match the ones LoadNotifications reads, or the values come back as defaults on the next
    /// load.
    /// </summary>
    public void SaveNotifications()
    {
        if (_inGameNotifClient == null) return;

        if (_playerPrefs != null)
        {
            _playerPrefs.Save("Souls", _inGameNotifClient.NumberOfSouls);
            _playerPrefs.Save("Requests", _inGameNotifClient.NumberOfRequests);
            _playerPrefs.SaveJSON("NewItemsByTag", _inGameNotifClient.NewItemsByTag);
            _playerPrefs.SaveJSON("NewDifficulties", _inGameNotifClient.NewDifficulties);
            _playerPrefs.SaveJSON("NotifiedDifficulties", _inGameNotifClient.NotifiedDifficulties);
            _playerPrefs.SaveJSON("NewSecretLocations", _inGameNotifClient.NewSecretLocations);
            _playerPrefs.SaveJSON("SimpleNotificationsNotified", _inGameNotifClient.SimpleNotificationsNotified); 
            _playerPrefs.SaveJSON("NewFragmentTypes", _inGameNotifClient.NewFragmentTypes);
            _playerPrefs.SaveJSON("NewFragmentClaims", _inGameNotifClient.NewFragmentClaims);
            _playerPrefs.SaveJSON("NotifiedFragmentTypes", _inGameNotifClient.NotifiedFragmentTypes);
            _playerPrefs.SaveJSON("CompletedChallenges", _inGameNotifClient.CompletedChallenges);
            _playerPrefs.SaveJSON("CompletedAchievements", _inGameNotifClient.CompletedAchievements);
            _playerPrefs.SaveJSON("NewAchievements", _inGameNotifClient.NewAchievements);
            _playerPrefs.SaveJSON("IsDailyChallengeReset", _inGameNotifClient.IsDailyChallengeReset);
            _playerPrefs.SaveJSON("ChallengeEndTime", _inGameNotifClient.ChallengeEndTime);
            // The PvP period and pushed ids belong to this service, not the client, so they are
            // saved alongside the client's values.
            _playerPrefs.Save("lastNotifiedPvpPeriod", lastNotifiedPvpPeriod );
            _playerPrefs.Save("PvpStoreSeen", _inGameNotifClient.PvpStoreSeen);
            _playerPrefs.Save("PvpRewardsTabSeen", _inGameNotifClient.PvpRewardsTabSeen);
            _playerPrefs.Save("PvpBtnSeen", _inGameNotifClient.PvpBtnSeen);
            _playerPrefs.SaveJSON("LatestPushedNotificationIds", latestPushedNotificationIds);
        }
    }

    /// <summary>
    /// Reloads from the player prefs, so any in-memory change not yet saved is replaced by the last
    /// saved values.
    /// </summary>
    public void ClearSavedNotifications()
    {
        LoadNotifications();
    }

    /// <summary>
    /// Each collection falls back to an empty one when its key was never saved, and the two PvP
    /// seen flags fall back to false, so the client always receives non-null values.
    /// </summary>
    private void LoadNotifications()
    {
        int souls = _playerPrefs.LoadInt("Souls");
        int requests = _playerPrefs.LoadInt("Requests");
        Dictionary<long, List<long>> newItemsByTag = _playerPrefs.LoadJSON<Dictionary<long, List<long>>>("NewItemsByTag")
                                                     ?? new Dictionary<long, List<long>>();
        List<int> newDifficulties = _playerPrefs.LoadJSON<List<int>>("NewDifficulties")
                                 ?? new List<int>(); // init if the json wasn't saved
        List<int> notifiedDifficulties = _playerPrefs.LoadJSON<List<int>>("NotifiedDifficulties")
                                         ?? new List<int>(); // init if the json wasn't saved
        List<int> newFragments = _playerPrefs.LoadJSON<List<int>>("NewFragmentTypes")
                                 ?? new List<int>(); // init if the json wasn't saved
        List<int> newClaims = _playerPrefs.LoadJSON<List<int>>("NewFragmentClaims")
                             ?? new List<int>(); // init if the json wasn't saved
        List<int> notifiedFragments = _playerPrefs.LoadJSON<List<int>>("NotifiedFragmentTypes")
                                      ?? new List<int>(); // init if the json wasn't saved
        Dictionary<long, blackcomb.client.BlackcombInGameNotificationsClient.LocationNotificationState> newSecretLocations = _playerPrefs.LoadJSON<Dictionary<long, blackcomb.client.BlackcombInGameNotificationsClient.LocationNotificationState>>("NewSecretLocations")
                                                                                    ?? new Dictionary<long, blackcomb.client.BlackcombInGameNotificationsClient.LocationNotificationState>(); // init if the json wasn't saved
        List<string> simpleNotificationsNotified = _playerPrefs.LoadJSON<List<string>>("SimpleNotificationsNotified")
                                                     ?? new List<string>(); // init if the json wasn't saved

        int savedCompletedChallenges = _playerPrefs.LoadInt("CompletedChallenges");
        int savedCompletedAchievements = _playerPrefs.LoadInt("CompletedAchievements");
        int savedNewAchievements = _playerPrefs.LoadInt("NewAchievements");
        long savedChallengeEndTime = _playerPrefs.LoadLong("ChallengeEndTime");
        bool? savedPvpStoreSeen = _playerPrefs.LoadBool("PvpStoreSeen");        
        bool? savedPvpRewardSeen = _playerPrefs.LoadBool("PvpRewardsTabSeen");
        // SetValues replaces the client's state as a whole; PvpBtnSeen isn't part of the
        // initialization values and is assigned separately just after.
        _inGameNotifClient.SetValues(new BlackcombInGameNotificationsClient.InitializationValues
        {
            numOfSouls = souls,
            numOfRequests = requests,
            completedChallenges = savedCompletedChallenges,
            completedAchievements = savedCompletedAchievements,
            newAchievements = savedNewAchievements,
            challengeEndTime = savedChallengeEndTime,
            nItemsByTag = newItemsByTag,
            nDifficulties = newDifficulties,
            nNotifiedDifficulties = notifiedDifficulties,
            nSimpleNotificationsNotified = simpleNotificationsNotified,
            nSecretLocations = newSecretLocations,
            nFragmentTypes = newFragments,
            nFragmentClaims = newClaims,
            nNotifiedFragmentTypes = notifiedFragments,
            pvpStoreSeen = savedPvpStoreSeen ?? false,
            pvpRewardTabSeen = savedPvpRewardSeen ?? false
        });
        _inGameNotifClient.PvpBtnSeen = _playerPrefs.LoadBool("PvpBtnSeen");
        lastNotifiedPvpPeriod = _playerPrefs.LoadInt("lastNotifiedPvpPeriod");

        // Replaces the in-memory id list so CancelPushNotifications can cancel pushes scheduled
        // before the app was closed.
        latestPushedNotificationIds = _playerPrefs.LoadJSON<List<int>>("LatestPushedNotificationIds")
                                      ?? new List<int>();  
    }

    /// <summary>
    /// Stores a bool flag under a caller-chosen key, outside the client, so SaveNotifications and
    /// LoadNotifications never touch it.
    /// </summary>
    public void MarkSeenInPlayerPref(string key, bool seen)
    {
        _playerPrefs.Save(key, seen); 
    }

    public bool IsMarkedAsSeenInPlayerPref(string key)
    {
        return _playerPrefs.LoadBool(key);
    }

    // Need to be called if you want the notifications for your TxOutput.
    public void HandleItemUpdates(ItemTxResponse.TxOutputDTO txOutput)
    {
        // Passes each instance output's item deltas to the client in order; nothing is saved here,
        // so the change reaches the prefs on the next SaveNotifications.
        for (int i = 0; i < txOutput.txInstanceOutputs.Length; i++)
        {
            _inGameNotifClient.UpdateItemDeltas(txOutput.txInstanceOutputs[i].itemDeltas);
        }
    }

    public event System.Action<long, int> onNewItemsUpdated;

    public void AddNewItem(long itemInstanceId, long tagId)
    {
        _inGameNotifClient.AddNewItem(itemInstanceId, tagId);
    }

    public bool IsNewItem(long itemTxId, string tagname = "")
    {
        // With the default empty tag name the tag-less overload is used, matching the id against
        // any tag.
        return (tagname != string.Empty) ? _inGameNotifClient.IsNewItem(itemTxId, tagname)
                                         : _inGameNotifClient.IsNewItem(itemTxId);
    }

    public void MarkItemAsNotNew(long itemTxId)
    {
        // Saves only when the client reports that the item was marked, so repeated calls on an
        // item already seen don't rewrite the prefs.
        if (_inGameNotifClient.MarkAsNotNewItem(itemTxId))
        {
            SaveNotifications(); // Lets not load the item instances so soon that we cause a loop
        }
    }

    /// <summary>
    /// Clears the tag first, then raises onNewItemsUpdated with the tag id and the count recomputed
    /// after the clear, so listeners refresh their badges; it saves whether or not anything
    /// changed.
    /// </summary>
    public void MarkAllItemsFromTagAsNotNew(string tagname)
    {
        _inGameNotifClient.MarkAsNotNewAllItemsFromTag(tagname);
        long tagid = _inGameNotifClient.GetTag(tagname);

        if (onNewItemsUpdated != null)
            onNewItemsUpdated(tagid, NumberOfNewItemsOfTag(tagname));

        SaveNotifications(); // Lets not load the item instances so soon that we cause a loop
    }

    public int NumberOfNewItemsOfTag(string tagname)
    {
        return _inGameNotifClient.NumberOfNewItems(tagname);
    }

    public int NumberOfNewItemsOfTag(long tagId)
    {
        return _inGameNotifClient.NumberOfNewItems(tagId);
    }

    // WARNING: This method will only return ids, not actual items. You will need to look these items up individually
    public List<long> NewItemInstanceIdsOfTag(long tagId)
    {
        List<long> idList;
        if (!_inGameNotifClient.NewItemsByTag.TryGetValue(tagId, out idList))
        {
            return new List<long>(0);
        }

        return idList;
    }

    // Assumption/Requirement: Each game mode will have simple notifications only once
    public bool SimpleNotificationPending(string gameModeName)
    {
        // Only forwards to the client; the flag is per game mode name, and
        // MarkSimpleNotificationAsNotified below clears it and saves.
        return _inGameNotifClient.SimpleNotificationPending( gameModeName );
    }

    public void MarkSimpleNotificationAsNotified(string gameModeName)
    {
        _inGameNotifClient.MarkSimpleNotificationAsNotified( gameModeName );
        SaveNotifications();
    }

    /// <summary>
    /// Clearing the "Souls" tag already saves and raises onNewItemsUpdated; the soul count is then
    /// updated and saved a second time.
    /// </summary>
    public void UpdateSoulNumber()
    {
        MarkAllItemsFromTagAsNotNew("Souls");
        _inGameNotifClient.UpdateSoulNumber();
        SaveNotifications();
    }

    public int NumberOfNewSouls()
    {
        return _inGameNotifClient.NumberOfNewSouls();
    }

    /// <summary>
    /// Passes the friends manager's current count of received invitations, which the client stores;
    /// NumberOfNewRequests compares against that stored number.
    /// </summary>
    public void UpdateRequestNumber()
    {
        _inGameNotifClient.UpdateRequestNumber( BlackcombSocialFriendsManager.Instance.invitationsReceived.Count);
        SaveNotifications();
    }

    public int NumberOfNewRequests()
    {
        return _inGameNotifClient.NumberOfNewRequests(BlackcombSocialFriendsManager.Instance.invitationsReceived.Count);
    }

    /// <summary>
    /// Saves before raising onPvpRewardTabSeen, so listeners that read the prefs see the new value.
    /// </summary>
    public void UpdateHasSeenPvpRewardTab(bool value)
    {
        _inGameNotifClient.UpdatePvpRewardTabSeen(value);
        SaveNotifications();
        if (onPvpRewardTabSeen != null)
            onPvpRewardTabSeen();
    }

    public bool HasSeenPvpRewardsTab()
    {
        return _inGameNotifClient.GetPvpRewardTabSeen();
    }

    public void UpdateHasSeenPvpStore(bool value)
    {
        _inGameNotifClient.UpdatePvpStoreSeen(value);
        SaveNotifications();
    }

    public bool HasSeenPvpStore()
    {
        return _inGameNotifClient.GetPvpStoreSeen();
    }

    /// <summary>
    /// The seen flag stays true only if the client's stored delta now equals count and it was
    /// already seen; e.g. seen with count 3 and a stored delta of 3 stays seen, while a stored
    /// delta that differs from count resets it to false. The event fires on every call, and nothing
    /// is saved here.
    /// </summary>
    public void UpdatePvpDefenseHistoryDelta(int count)
    {
        _inGameNotifClient.UpdateDefenseHistoryDelta(count);
        // If the count was reset and the player had already seen the number, then we want to re-seed the seen state to false
        UpdatePvpDefenseHistoryDeltaSeen(count == _inGameNotifClient.PvpDefenseHistoryDelta && _inGameNotifClient.PvpDefenseHistoryDeltaSeen);
    }

    public int GetPvpDefenseHistoryDelta()
    {
        return _inGameNotifClient.GetPvpDefenseHistoryDelta();
    }

    public void UpdatePvpDefenseHistoryDeltaSeen(bool seen)
    {
        _inGameNotifClient.UpdatePvpDefenseHistoryDeltaSeen(seen);
        if (onPvpDefenseHistoryDeltaSeen != null)
            onPvpDefenseHistoryDeltaSeen(seen);
    }
    public bool GetPvpDefenseHistoryDeltaSeen()
    {
        return _inGameNotifClient.GetPvpDefenseHistoryDeltaSeen();
    }

    /// <summary>
    /// The individual Update methods don't save; this runs them all and saves once. The end time is
    /// updated after the completed count, and the challenge and achievement events fire along the
    /// way.
    /// </summary>
    public void UpdateAllDailyChallenges()
    {
        UpdateCompletedChallengesNumber();

        UpdateSavedChallengeEndTime();

        UpdateCompletedMissionsNumber();
        UpdateNewMissionsNumber();

        UpdateCompletedAchievementsNumber();
        UpdateNewAchievementsNumber();
        SaveNotifications();
    }

    /// <summary>
    /// Each of the three count updaters reads the size of the matching completed list and raises
    /// its own event when anyone listens.
    /// </summary>
    public void UpdateCompletedChallengesNumber()
    {
        int completedChallenges = _challengesClient.DailyChallengesClient.CompletedChallenges.Count;
        _inGameNotifClient.UpdatedCompletedChallengesNumber(completedChallenges);
        if (onDailyChallengeNotificationUpdate != null)
        {
            onDailyChallengeNotificationUpdate();
        }
    }

    public void UpdateCompletedMissionsNumber()
    {
        int completedMissions = _challengesClient.MissionChallengeClient.CompletedChallenges.Count;
        _inGameNotifClient.UpdatedCompletedMissionsNumber(completedMissions);
        if (onMissionNotificationUpdate != null)
        {
            onMissionNotificationUpdate();
        }
    }

    public void UpdateCompletedAchievementsNumber()
    {
        int completedAchievements = _challengesClient.AchievementsClient.CompletedAchievements.Count;
        _inGameNotifClient.UpdatedCompletedAchievementsNumber(completedAchievements);
        if (onAchievementNotificationUpdate != null)
        {
            onAchievementNotificationUpdate();
        }
    }

    public void UpdateNewMissionsNumber()
    {
        _inGameNotifClient.UpdateNewMissionsNumber(_challengesClient.MissionChallengeClient.NewChallenges.Count);
    }

    public void UpdateNewAchievementsNumber()
    {
        _inGameNotifClient.UpdateNewAchievementsNumber(_challengesClient.AchievementsClient.NewAchievements.Count);
    }

    /// <summary>
    /// The reset flag must be computed before the stored end time is overwritten: with a stored
    /// 1000 and a new reset time 2000 the flag becomes true and 2000 is stored; a later call with
    /// 2000 sets it back to false.
    /// </summary>
    public void UpdateSavedChallengeEndTime()
    {
        _inGameNotifClient.UpdateDailyChallengeResetStatus(
            _inGameNotifClient.ChallengeEndTime != _challengesClient.DailyChallengesClient.ChallengeResetTime);
        _inGameNotifClient.UpdateSavedChallengeEndTime(_challengesClient.DailyChallengesClient.ChallengeResetTime);
    }

    /// <summary>
    /// These properties return the client's cached counts, which reflect the last Update call
    /// rather than the live challenge clients.
    /// </summary>
    public int NumCompleteDailyChallenges
    {
        get { return _inGameNotifClient.CompletedChallenges; }
    }

    public int NumberOfCompletedMissions
    {
        get { return _inGameNotifClient.CompletedMissions; }
    }

    public int NumberOfNewMissions
    {
        get { return _inGameNotifClient.NewMissions; }
    }

    public int NumberOfCompletedAchievements
    {
        get { return _inGameNotifClient.CompletedAchievements; }
    }

    public int NumberOfNewAchievements
    {
        get { return _inGameNotifClient.NewAchievements; }
    }

    public bool IsDailyChallengeReset
    {
        get {return _inGameNotifClient.IsDailyChallengeReset;}
    }

    /// <summary>
    /// Raised only by UpdateFragments, after the fragment state has been saved.
    /// </summary>
    public event System.Action onFragmentUpdate;
    /// <summary>
    /// Fragment updates forward the definition's id to the client and save at once, so the new or
    /// notified state survives a restart.
    /// </summary>
    public void AddNewFragmentType(SimFragmentDefinition fragment)
    {
        _inGameNotifClient.AddNewFragmentType(fragment.id);
        SaveNotifications();
    }

    public void AddNewFragmentClaim(SimFragmentDefinition fragment)
    {
        _inGameNotifClient.AddNewFragmentClaim(fragment.id);
        SaveNotifications();
    }

    public bool IsNewFragmentType(SimFragmentDefinition fragment)
    {
        return _inGameNotifClient.IsNewFragmentType(fragment.id);
    }

    public bool IsNewFragmentClaim(SimFragmentDefinition fragment)
    {
        return _inGameNotifClient.IsNewFragmentClaim(fragment.id);
    }

    public bool WasNewFragmentTypeNotified(SimFragmentDefinition fragment)
    {
        return _inGameNotifClient.WasNewFragmentTypeNotified(fragment.id);
    }

    public void MarkAllFragmentTypesAsNotNew()
    {
        _inGameNotifClient.MarkAllAsNotNewFragmentType();
        SaveNotifications();
    }

    public void MarkFragmentTypeAsNotNew(SimFragmentDefinition fragment)
    {
        _inGameNotifClient.MarkAsNotNewFragmentType(fragment.id);
        SaveNotifications();
    }

    public void MarkAllFragmentClaimsAsNotNew()
    {
        _inGameNotifClient.MarkAllAsNotNewFragmentClaims();
        SaveNotifications();
    }

    public void MarkFragmentClaimAsNotNew(SimFragmentDefinition fragment)
    {
        _inGameNotifClient.MarkAsNotNewFragmentClaim(fragment.id);
        SaveNotifications();
    }

    public void MarkFragmentTypeAsNotified(SimFragmentDefinition fragment)
    {
        _inGameNotifClient.MarkFragmentTypeAsNotified(fragment.id);
        SaveNotifications();
    }

    /// <summary>
    /// Doesn't call SaveNotifications; the cleared state is written on the next save made by any
    /// other method.
    /// </summary>
    public void ClearNotifiedFragmentClaims()
    {
        _inGameNotifClient.ClearNotifiedFragmentClaims();
    }

    public int NumberOfNewFragmentTypes()
    {
        int newFragments = _inGameNotifClient.NewFragmentTypes.Count;

        return newFragments;
    }

    /// <summary>
    /// Counts new claims, minus those whose fragment is also a new type, so a fragment already
    /// badged as a new type isn't counted twice; the count never goes below 0. E.g. claims [5, 7,
    /// 9] with new types [7] gives 3 - 1 = 2.
    /// </summary>
    public int NumberOfNewFragmentClaims()
    {
        int newClaims = _inGameNotifClient.NewFragmentClaims.Count;
        for (int i = 0; i < _inGameNotifClient.NewFragmentClaims.Count; ++i)
        {
            int newFragmentClaimId = _inGameNotifClient.NewFragmentClaims[i];
            if (_inGameNotifClient.NewFragmentTypes.Contains(newFragmentClaimId))
            {
                newClaims = newClaims - 1 < 0 ? 0 : newClaims - 1;
            }
        }
        
        return newClaims;
    }

    /// <summary>
    /// Every fragment in the inventory is added as a new type; a claim is added only when the
    /// quantity reaches the required amount and the instance is still new under the fragment tag,
    /// e.g. quantity 10 with 10 required qualifies and 9 doesn't. Saves once and then raises
    /// onFragmentUpdate.
    /// </summary>
    public void UpdateFragments()
    {
        List<online.common.services.itemtx.ItemInstanceDTO> dtos = InventoryTools.GetAllFragments();
        Dictionary<int, SimTunableObject> tunObjectsById = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Fragments);
        for (int i = 0; i < dtos.Count; ++i)
        {
            online.common.services.itemtx.ItemInstanceDTO dto = dtos[i];
            // Looks the definition up by the item def id cast to int; a fragment with no matching
            // tunable object makes the dictionary lookup throw.
            SimFragmentDefinition fragment = (tunObjectsById[(int)dto.itemDef_id] as SimFragmentDefinition);

            // Consider anything in inventory a new fragment
            _inGameNotifClient.AddNewFragmentType(fragment.id);

            // Consider anything with enough quantity a new fragment claim
            bool canClaim = dto.quantity >= fragment.quantityRequired;
            if (canClaim)
            {
                if (IsNewItem(dto.id, UserInventory.FragmentTagName))
                {
                    _inGameNotifClient.AddNewFragmentClaim(fragment.id);
                }
            }
        }

        SaveNotifications();
        if (onFragmentUpdate != null)
        {
            onFragmentUpdate();
        }
    }

    public bool IsNewSecretLocation(long questId)
    {
        return _inGameNotifClient.IsNewSecretLocation(questId);
    }

    public bool SecretLocationInitialNotificationShown(long questId)
    {
        return _inGameNotifClient.IsInitialSecretLocationNotificationShown(questId);
    }

    public void MarkSecretLocationAsNotNew(long questId)
    {
        _inGameNotifClient.MarkAsNotNewSecretLocation(questId);
        SaveNotifications();
    }

    public void MarkInitialSecretLocationNotificationAsShown(long questId)
    {
        _inGameNotifClient.MarkInitialSecretLocationInitialNotificationShown(questId);
        SaveNotifications();
    }

    /// <summary>
    /// Refreshes the quest client, then adds as new each quest event of the secret location whose
    /// skull requirement the current skull count meets, and saves once.
    /// </summary>
    public void UpdateSecretLocations()
    {
        _questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
        SimLocationDefinition secretLocation = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(
            SimDataTypes.Location, GlobalVars.GetSecretLocationId());
        int questSkulls = _questClient.SkullCount();
        for (int i = 0; i < secretLocation.Events.Count; ++i)
        {
            SimQuestDefinition quest = (secretLocation.Events[i] as SimQuestDefinition);
            if (quest.IsSkullUnlocked(_questClient, questSkulls))
            {
                _inGameNotifClient.AddNewSecretLocation(quest.id);
            }
        }

        SaveNotifications();
    }

    /// <summary>
    /// Collects the quests whose initial notification hasn't been shown and whose skull requirement
    /// is met; nothing is marked shown here. The skull count comes from the online manager's quest
    /// client and is handed back through the out parameter, while the unlock test uses the client
    /// passed in.
    /// </summary>
    public bool CheckSecretLocationUnlocked(BlackcombQuestClient questClient, out List<long> secretLocToNotify, out int cachedQuestSkulls)
    {
        secretLocToNotify = new List<long>();
        List<long> unlockedSecretLoc = new List<long>();
        SimLocationDefinition secretLocation = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(
            SimDataTypes.Location, GlobalVars.GetSecretLocationId());
        cachedQuestSkulls = BlackcombOnlineManager.Instance.Client.QuestClient.SkullCount();
        bool forceInitialShown = false;
        for (int j = 0; j < secretLocation.Events.Count; ++j)
        {
            SimQuestDefinition quest = (secretLocation.Events[j] as SimQuestDefinition);
            if (forceInitialShown || (!SecretLocationInitialNotificationShown(quest.id) && quest.IsSkullUnlocked(questClient, cachedQuestSkulls)))
            {
                unlockedSecretLoc.Add(quest.id);
                secretLocToNotify.Add(quest.id);
            }
        }

        // Raised on every call, even when no quest was collected.
        if (OnSecretLocationUpdate != null)
        {
            OnSecretLocationUpdate();
        }

        return unlockedSecretLoc.Count > 0;
    }

    // Check to see if a new secret location is unlocked due to a quest unlocking
    public bool CheckSecretLocation()
    {
        bool initialNotificationShown = false;
        BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
        SimLocationDefinition secretLocation = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(
            SimDataTypes.Location, GlobalVars.GetSecretLocationId());
        for (int j = 0; j < secretLocation.Events.Count; ++j)
        {
            SimQuestDefinition quest = (secretLocation.Events[j] as SimQuestDefinition);
            if (!SecretLocationInitialNotificationShown(quest.id)) // is new
            {
                if (!quest.HasBeenPlayed(questClient))
                {
                    MarkInitialSecretLocationNotificationAsShown(quest.id);
                    initialNotificationShown = true;
                }
            }
        }

        return initialNotificationShown;
    }

    /// <summary>
    /// Returns the seconds left until each locked secret quest unlocks, only for hidden-locked
    /// locations that are visible and unlocked; it stays empty until quest definitions have loaded.
    /// </summary>
    private List<float> CheckSecretLocationsTimePending()
    {
        List<float> timesList = new List<float>();

        if (BlackcombOnlineManager.Instance.Client.QuestClient.QuestDefsByIdAndVersion.Count > 0)
        {
            Dictionary<int, SimTunableObject> locations = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Location);
            foreach (SimLocationDefinition location in locations.Values)
            {
                if (location.defaultState == SimLockState.HiddenLocked)
                {
                    if (location.IsVisible(_questClient) && location.IsUnlocked(_questClient))
                    {      
                        List<SimTunableObject> events = location.Events;
                        for (int j = 0; j < events.Count; j++)
                        {
                            SimQuestDefinition quest = events[j] as SimQuestDefinition;
                            if (quest != null)
                            {
                                BlackcombQuestProgress progress = BlackcombOnlineManager.Instance.Client.QuestClient.GetQuestProgress(quest.id);
                                if (progress != null && progress.IsLockedSecret())
                                {
                                    DateTime unlockDateTime = (DateTime)progress.NextUnlockDate;
                                    // The local clock is shifted by the server time difference
                                    // before subtracting; e.g. an unlock at 12:00:00 with a
                                    // shifted now of 11:00:00 gives 3600, and only values above 0
                                    // are kept.
                                    float timeDiff = (float)((unlockDateTime - DateTime.UtcNow.AddSeconds(-BlackcombOnlineManager.Instance.Client.ItemTxClient.serverTimeDiff)).TotalSeconds);
                                    if (timeDiff > 0)
                                    {
                                        timesList.Add(timeDiff);
                                    }
                                }
                            }
                        }
                    }
                }
            }            
        }

        return timesList;
    }
    
    /// <summary>
    /// Difficulty updates forward the definition's id to the client and save at once; the queries
    /// only read.
    /// </summary>
    public void AddNewDifficulty(SimWorldDifficultyDefinition difficulty)
    {
        _inGameNotifClient.AddNewDifficulty(difficulty.id);
        SaveNotifications();
    }

    public bool IsNewDifficulty(SimWorldDifficultyDefinition difficulty)
    {
        return _inGameNotifClient.IsNewDifficulty(difficulty.id);
    }

    public bool WasDifficultyNotified(SimWorldDifficultyDefinition difficulty)
    {
        return _inGameNotifClient.WasDifficultyNotified(difficulty.id);
    }

    public void MarkDifficultyAsNotNew(SimWorldDifficultyDefinition difficulty)
    {
        _inGameNotifClient.MarkAsNotNewDifficulty(difficulty.id);
        SaveNotifications();
    }

    public void MarkDifficultyAsNotified(SimWorldDifficultyDefinition difficulty)
    {
        _inGameNotifClient.MarkDifficultyAsNotified(difficulty.id);
        SaveNotifications();
    }

    /// <summary>
    /// Only relays the world definition to the onWorldSetup listeners.
    /// </summary>
    public void SetupWorld(SimWorldDefinition worldDef)
    {
        if (onWorldSetup != null)
        {
            onWorldSetup(worldDef);
        }
    }

    #region push notifications 
    public void SetLocalNotifications(bool enable) 
    {
        localNotificationsEnabled = enable;
    }

    /// <summary>
    /// Drops the request when pushes are off or the time isn't positive; the seconds are truncated
    /// to whole seconds (90.7 becomes 90), and the returned id is recorded so it can be cancelled
    /// later.
    /// </summary>
    public void ScheduleLocalPushNotification(float timeToTriggerSecs, string title, string subtitle, string tickerText)
    {
        if (!localNotificationsEnabled ||  timeToTriggerSecs <= 0 )
        {
            return;
        }

        var config = new AndroidNotificationConfiguration((long)timeToTriggerSecs, title, subtitle, tickerText);
        config.smallIcon = "status_bar";
        int notificationId = EtceteraAndroid.scheduleNotification(config);

        latestPushedNotificationIds.Add(notificationId);        
    }

    /* Doesn't seem to be used */
    #region iosonly
    private void CleariOSAppIconBadge()
    {
    }
    #endregion iosonly

    // Cancel notifications that we have previously pushed up
    public void CancelPushNotifications()
    {
        // Cancels each tracked id, empties the list and then asks the plugin to cancel all
        // notifications, so the list starts empty before the next pause.
        string notifLog = "cancelled notifications: ";
        for (int i = 0; i < latestPushedNotificationIds.Count; ++i)
        {
            notifLog += latestPushedNotificationIds[i] +  ", ";
            EtceteraAndroid.cancelNotification(latestPushedNotificationIds[i]);
        }

        latestPushedNotificationIds.Clear();

        EtceteraAndroid.cancelAllNotifications();
    }

    // Cancel the last notification that we have previously pushed up.
    public void CancelLatestPushNotification()
    {
        // Cancels only the most recently scheduled push and drops its id from the end of the list.
        if (latestPushedNotificationIds.Count > 0)
        {
            int lastNotificationId = latestPushedNotificationIds.Last();
            EtceteraAndroid.cancelNotification(lastNotificationId);
            latestPushedNotificationIds.RemoveAt(latestPushedNotificationIds.Count - 1);
        }
    }

    /// <summary>
    /// No push once the accrued rewards reach the maximum, nor when the countdown target is the
    /// same one already scheduled; the last target is recorded even when the push is later dropped
    /// for a non-positive delay.
    /// </summary>
    public void ScheduleS15Notification()
    {
        int currentAmount = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.RewardsAccrued;
        SimIntervalRewardDefinition rewardDefinition = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager,
                                                                                BlackcombOnlineManager.Instance.DataVersionProvider);
        if (currentAmount >= rewardDefinition.accrualMax)
        {
            return;
        }
        DateTime targetTime = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.CalculateTargetTimeForCountdown(IntervalRewardType.reward_A);
        if (lastScheduledPushTimeS15 == targetTime) // We rescheduled the same consumer!  
        {
            return;
        }

        // Seconds from the client's UTC now to the countdown target; a target in the past gives a
        // negative value, which ScheduleLocalPushNotification drops.
        float timeToTriggerSecs = (float)targetTime.Subtract(
            BlackcombOnlineManager.Instance.Client.DateTimeProvider.UtcNow).TotalSeconds;
        lastScheduledPushTimeS15 = targetTime;
        ScheduleLocalPushNotification(timeToTriggerSecs,
                                      TalviNia.Strings.Notification_SoulchaserGift,
                                      LocManager.Instance.GetLocString("PushN1Subtitle"),
                                      LocManager.Instance.GetLocString("PushN1Title"));
    }

    /// <summary>
    /// Schedules a push for when stamina should be full, but only when a player exists, the stamina
    /// item is found and stamina is below its maximum.
    /// </summary>
    public void ScheduleStaminaNotification()
    {
        if (BlackcombOnlineManager.Instance.Client.PlayerClient.Player != null)
        {
            online.common.services.itemtx.ItemInstanceDTO stamina 
                = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3001L);
            if (stamina != null)
            {
                long staminaMax = InventoryTools.GetStaminaMaxQuantityWithGenerators(false);
                long currentStamina = InventoryTools.GetStaminaQuantityWithGenerators(false);

                if (currentStamina < staminaMax)
                {
                    int secToNextResource, resourceReloadInSec;
                    BlackcombOnlineManager.Instance.Client.ItemTxClient.GetTimeUntilNextResource(stamina.id, out secToNextResource, out resourceReloadInSec);
                    // Time to full is (missing - 1) full reloads plus the time to the next unit;
                    // e.g. max 10, current 7, reload 300 and next 120 give 2 * 300 + 120 = 720
                    // seconds.
                    long timeDif = staminaMax - currentStamina;
                    ScheduleLocalPushNotification(((timeDif - 1) * resourceReloadInSec) + secToNextResource, TalviNia.Strings.DailyNotification_Stamina,
                                                  LocManager.Instance.GetLocString("PushS1Subtitle"), LocManager.Instance.GetLocString("PushS1Title"));
                }
            }
        }
    }

    public void ScheduleSecretNodesNotifications()
    {
        // Sorting ascending lets each time be compared with the last scheduled one. E.g. times
        // 100, 5000 and 90000: 100 is scheduled, 5000 is skipped as under 100 + 86400, and 90000
        // is scheduled.
        List<float> allTimes = CheckSecretLocationsTimePending();
        allTimes.Sort();

        float previousTimeTriggered = 0;
        for (int i = 0; i < allTimes.Count; ++i)
        {
            // Every collected time is above 0, so the first entry always passes the zero check.
            if (previousTimeTriggered == 0
                || allTimes[i] >= previousTimeTriggered + SECONDS_BETWEEN_UNLOCK_NOTIFICATIONS)
            {
                previousTimeTriggered = allTimes[i];
                ScheduleLocalPushNotification(previousTimeTriggered, 
                                              TalviNia.Strings.Notification_NewLocation,
                                              LocManager.Instance.GetLocString("PushU_Subtitle"), 
                                              LocManager.Instance.GetLocString("PushU_Title"));
            }
        }
    }

    /// <summary>
    /// Schedules at most one push per PvP period, computed from the projected server time, and only
    /// when the account manager, the client, its server time provider and the localization manager
    /// are all available.
    /// </summary>
    public void SchedulePvpNotification()
    {
        if (GameAccountManager.Exists != false && BlackcombOnlineManager.Instance.Client != null && BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider != null)
        {
            if (BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime != null && LocManager.Exists )
            {
                DateTime serverDateTime = (DateTime)BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
                int currentPvpPeriod = AsyncPVPUtil.CalculatePeriodFromTime(serverDateTime);
                if (currentPvpPeriod != lastNotifiedPvpPeriod)
                {
                    // The period is recorded before scheduling, so it counts as notified even when
                    // pushes are disabled and the request is dropped.
                    lastNotifiedPvpPeriod = currentPvpPeriod;

                    DateTime nextPeriodTime = AsyncPVPUtil.GetNextPeriodStartingDate(serverDateTime);
                    TimeSpan timeDifference = (nextPeriodTime - serverDateTime);
                    // The push is aimed 3 hours (10800 seconds) before the next period starts;
                    // e.g. a period starting in 10 hours gives 36000 - 10800 = 25200 seconds.
                    float notificationTime = (float)timeDifference.TotalSeconds - (3 * 3600);
                    if (notificationTime < 0)
                    {
                        notificationTime = 30; // server started a period over 3 hours ago, now we are setting for 30 sec in the future, send notification regardless of level of gameplay
                    }
                    ScheduleLocalPushNotification(notificationTime,
                                                  "vs_button",
                                                  LocManager.Instance.GetLocString("PushV_Subtitle"),
                                                  LocManager.Instance.GetLocString("PushV_Tagline"));
                    SaveNotifications(); // we need to save the new period
                }
            }
        }
    }

    // Local push notification! When player closes the app, we want to setup some push notifications for them to come back to play.
    private void OnApplicationPause (bool paused)
    {
        if ( paused )
        {
            PrepareLocalPushNotifications();
            SaveNotifications();
        }
        else
        {
            CancelPushNotifications();
        }
    }

    /// <summary>
    /// Each scheduler checks its own conditions and may add nothing; every id scheduled here is
    /// tracked for cancelling.
    /// </summary>
    public void PrepareLocalPushNotifications()
    {
        ScheduleStaminaNotification();
        ScheduleSecretNodesNotifications();
        SchedulePvpNotification();
    }
    #endregion push notifications
}
