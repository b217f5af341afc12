/*
 * Answers whether the starter items are owned and keeps per-offer timestamps in player prefs,
 * under keys made by appending an index to a prefix. Times come from the projected server clock,
 * with device UTC as the fallback. The last-shown time is refreshed at most once per day.
 */
using System;
using System.Collections.Generic;
using common.x.systemex;
using blackcomb.common.services.inventory;
using blackcomb.common;
using TalviNia;

public class SpecialOffersHelper
{
	private const int STARTER_DEF_ID = 6000;
	private const int L_STARTER_DEF_ID = 6001;
	
	public static bool HasPurchasedStarter ()
	{
		// True when inventory returns at least one provider for this item def; a null list counts
		// as not owned.
		List<IItemDataProvider> itemList = InventoryTools.GetItemDataProvidersByItemDefId (STARTER_DEF_ID);				

		if (itemList != null && itemList.Count > 0) {
			return true;
		}

		return false;
	}

	public static bool HasPurchaseLStarter ()
	{
		List<IItemDataProvider> itemList = InventoryTools.GetItemDataProvidersByItemDefId (L_STARTER_DEF_ID);				

		if (itemList != null && itemList.Count > 0) {
			return true;
		}

		return false;
	}

	private static string GetIndexedKey (string originalKey, int index)
	{
		// Appends the number directly, so prefix "offer" with index 2 gives "offer2". Start and
		// last-shown times use the same scheme, so only the prefix keeps them apart.
		return originalKey + index;
	}

	public static DateTime GetNextDay (DateTime date)
	{
		return date.AddDays (1);
	}
	
	public static void SaveOfferStartTime (string prefKey, int index)
	{
		string key = GetIndexedKey (prefKey, index);
		BlackcombOnlineManager.Instance.PlayerPrefs.SaveDateTime (key, BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.GetValueOrDefault(DateTime.UtcNow));
	}
	
	public static DateTime? LoadOfferStartTime (string prefKey, int index)
	{
		string key = GetIndexedKey (prefKey, index);		
		return BlackcombOnlineManager.Instance.PlayerPrefs.LoadDateTime (key);
	}

	public static DateTime? LoadLastShownTime (string prefKey, int index)
	{
		string key = GetIndexedKey (prefKey, index);
		return BlackcombOnlineManager.Instance.PlayerPrefs.LoadDateTime (key);
	}

	public static void SaveLastShownTime (string prefKey, int index)
	{
		string key = GetIndexedKey (prefKey, index);
		DateTime? lastShownTime = LoadLastShownTime (prefKey, index);
		
		// The first call records the current time. Later calls overwrite it only once more than a
		// day has passed: stored Mon 10:00 and now Tue 10:30 saves, while now Tue 09:00 leaves it
		// as is.
		if (!lastShownTime.HasValue) {
			BlackcombOnlineManager.Instance.PlayerPrefs.SaveDateTime (key, BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.GetValueOrDefault(DateTime.UtcNow));
			return;
		}

		DateTime nextDay = GetNextDay (lastShownTime.Value);
		DateTime now = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.GetValueOrDefault(DateTime.UtcNow);

		if (now > nextDay) {
			BlackcombOnlineManager.Instance.PlayerPrefs.SaveDateTime (key, now);
		}
	}
}
