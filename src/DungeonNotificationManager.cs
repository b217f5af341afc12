/*
 * Lazily created singleton that reports whether time-rift dungeons and the BNW dungeon are open,
 * and whether their unlock screens have been shown. It checks quest clear state through the online
 * quest client and reads or writes flags in the player prefs store. The "seen" checks have a side
 * effect. The first call that finds the flag unset while the unlock quest is cleared writes the
 * flag, may send an analytics event, and returns false, so later calls return true. A debug popup
 * helper can force each check to report unseen.
 */
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services.quest;
using online.common.services.photon;
using TalviNia;
using System.Collections.Generic;
using TalviNia.Analytics;
using UnityEngine;

public class DungeonNotificationManager
{
	/// <summary>
	/// Created on first read of Instance and cleared by ResetStaticVariables, so the next read
	/// builds a fresh object.
	/// </summary>
	private static DungeonNotificationManager _Instance;

	private const string DUNGEON_NOTIFY_DATETIME_KEY = "DungeonNotifyDateTime";

	private const int DUNGEON_SPACEMAP_INDEX = 0;

	private DungeonNotificationManager()
	{
	}

	/// <summary>
	/// After this, the next Instance read constructs a new manager instead of returning the old
	/// one.
	/// </summary>
	public static void ResetStaticVariables()
	{
		_Instance = (DungeonNotificationManager)null;
	}

	public static DungeonNotificationManager Instance
	{
		get
		{
			if (_Instance == null)
			{
                DungeonNotificationManager dungeonNotificationManager = new DungeonNotificationManager();
				DungeonNotificationManager._Instance = dungeonNotificationManager;
				return dungeonNotificationManager;
			}
			else
			{
				return DungeonNotificationManager._Instance;
			}
		}
	}

	/// <summary>
	/// Scans active time-rift worlds in list order and decides on the first one whose quest type is
	/// EventWorld: true if that world's first quest is not yet cleared. Later event worlds are
	/// never looked at. An empty list, or one with no EventWorld entry, gives false.
	/// </summary>
	public bool IsNewDungeonAvailable()
	{
		List<SimWorldDefinition> activeWorlds = SpaceMapDataManager.Instance.GetActiveWorlds(SpaceMapDataManager.SpaceMapDataType.TimeRift);
		using (List<SimWorldDefinition>.Enumerator enumerator = activeWorlds.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SimWorldDefinition current = enumerator.Current;
				if (current.QuestType != BlackcombQuestType.EventWorld)
				{
					continue;
				}
				SimQuestDefinition firstQuest = current.GetFirstQuest();
				return !firstQuest.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient);
			}
		}
		return false;
	}

	public bool AreDungeonsUnlocked()
	{
		// Dungeons count as unlocked once the quest with id
		// GlobalVars.TimeRiftDungeonsQuestIdUnlock is cleared by the current player's quest
		// client.
		SimQuestDefinition simQuestDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, GlobalVars.TimeRiftDungeonsQuestIdUnlock, 1) as SimQuestDefinition;
		return simQuestDefinition.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient);
	}

	public void UpdateBNWNotificationStatus(string value)
	{
		BlackcombOnlineManager.Instance.PlayerPrefs.Save("BNWUnlockStatus", value);
	}

	public bool BNWNotificationSeen()
	{
		// Seen means the stored string parses as an integer of at least 1; a missing, empty or
		// non-numeric value gives false.
		string value = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr("BNWUnlockSeen");
		int seenCount = 0;
		return int.TryParse(value, out seenCount) && seenCount >= 1;
	}

	public bool IsBNWUnlockPopUpSeen()
	{
		// A forced debug popup makes the method report unseen without touching prefs or sending
		// events.
		if (GameLoader.DebugPopupHelper.ShouldShowPopup("BNWUnlockServerEvent"))
		{
			return false;
		}
		string text = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr("BNWUnlockFromServerEventID");
		// When the stored value is exactly "NOT_FOUND" this block is skipped and the method
		// returns true. Otherwise, if the BNW quest is cleared, it sends the unlock event, stores
		// "Seen" under BNWUnlockFromServer and returns false.
		if (string.IsNullOrEmpty(text) || text != "NOT_FOUND")
		{
			if (IsBNWDungeonUnlocked())
			{
				SendBNWUnlockEvent();
				BlackcombOnlineManager.Instance.PlayerPrefs.Save("BNWUnlockFromServer", "Seen");
				return false;
			}
		}
		return true;
	}

	public bool IsBNWUnlockScreenSeen()
	{
		if (GameLoader.DebugPopupHelper.ShouldShowPopup("BNWUnlockScreenEvent"))
		{
			return false;
		}
		string text = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr("BNWUnlockScreen");
		// The same key is read and written, so the first call after the required quest is cleared
		// sends the event, writes "Seen" and returns false; later calls return true.
		if (string.IsNullOrEmpty(text) || text != "Seen")
		{
			if (IsBNWDungeonUnlocked())
			{
				SendBNWUnlockEvent();
				BlackcombOnlineManager.Instance.PlayerPrefs.Save("BNWUnlockScreen", "Seen");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Follows the pattern of IsBNWUnlockScreenSeen but is keyed on LOLUnlockScreen and
	/// AreDungeonsUnlocked, and it sends no analytics event.
	/// </summary>
	public bool IsLOLUnlockScreenSeen()
	{
		if (GameLoader.DebugPopupHelper.ShouldShowPopup("LOLUnlockScreenEvent"))
		{
			return false;
		}
		string text = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr("LOLUnlockScreen");
		if (string.IsNullOrEmpty(text) || text != "Seen")
		{
			if (AreDungeonsUnlocked())
			{
				BlackcombOnlineManager.Instance.PlayerPrefs.Save("LOLUnlockScreen", "Seen");
				return false;
			}
		}
		return true;
	}

	private void SendBNWUnlockEvent()
	{
		string text = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr("BNWUnlockStatus");
		string unlockFromServerState = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr("BNWUnlockFromServer");
		// The event goes out only when BNWUnlockStatus is not "Custom" and BNWUnlockFromServer is
		// not "Seen". Once IsBNWUnlockPopUpSeen has stored "Seen", later calls from either BNW
		// seen check send nothing.
		if (string.IsNullOrEmpty(text) || text != "Custom")
		{
			if (string.IsNullOrEmpty(unlockFromServerState) || unlockFromServerState != "Seen")
			{
				// Snapshot of player state at unlock time: starter pack purchases, quest progress,
				// skull count, inventory counts and highest levels. These are passed in this order
				// to the event constructor.
				bool flag = SpecialOffersHelper.HasPurchasedStarter();
				bool flag2 = SpecialOffersHelper.HasPurchaseLStarter();
				int clearedQuestCount = BlackcombOnlineManager.Instance.Client.QuestClient.GetClearedQuestCount();
				int skullCount = BlackcombOnlineManager.Instance.Client.QuestClient.SkullCount();
				int characterCount = InventoryTools.GetCharacterCount(true);
				int talismanCount = InventoryTools.GetTalismanCount();
				int highestCharacterLevel = InventoryTools.GetHighestLevelOfItemType(14L);
				int highestTalismanLevel = InventoryTools.GetHighestLevelOfItemType(3L);
				// Lifetime spend is read from a BlackcombAnalytics component found on the
				// analytics manager's game object.
				BlackcombAnalytics component = LeanplumManager.Instance.gameObject.GetComponent<BlackcombAnalytics>();
				EventBus.Instance.Send(new BNWUnlockEvent(component.LifetimeSpend, flag, flag2, clearedQuestCount, skullCount, characterCount, talismanCount, highestCharacterLevel, highestTalismanLevel));
			}
		}
	}

	public bool IsBNWDungeonUnlocked()
	{
		SimQuestDefinition simQuestDefinition = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, GlobalVars.BNW_RequiredQuestId, 1);
		return simQuestDefinition.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient);
	}

	/// <summary>
	/// Performs the same check as the parameterless overload, but also gives the caller the
	/// required quest definition.
	/// </summary>
	public bool IsBNWDungeonUnlocked(out SimQuestDefinition requiredQuest)
	{
		requiredQuest = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, GlobalVars.BNW_RequiredQuestId, 1);
		bool value = requiredQuest.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient);
		return value;
	}
}
