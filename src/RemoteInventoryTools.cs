/*
 * Builds BlackcombRemoteCharacter views of other players from inventory summaries held by the
 * online client. Items are sorted by slot id: slot 1 becomes the character record, talisman slots
 * fill talismanData, and the rest fill costumeData. ExtractRemoteCharacter reads the summaries
 * from a user's meta entry through GetRepCharacterSummaryInstances, and
 * GetTrooperTeamSlotDictionary applies it to every trooper rental. The lookups by user id go
 * through the RemoteInspectClient, and GetAllTalismansForCharacter builds on GetCharacterById.
 */
using blackcomb.common;
using blackcomb.common.services.inspect;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using online.common.services;

public static class RemoteInventoryTools
{
	public static BlackcombRemotePlayer GetRemotePlayerByUserId(long userId)
	{
		return BlackcombOnlineManager.Instance.Client.RemoteInspectClient.GetRemotePlayerWithId(userId);
	}

	public static List<IItemDataProvider> GetAllUnEquippedTalismanDataProviders(long userId)
	{
		// Copies the remote player's inventoryTalismans into a new list typed as
		// IItemDataProvider.
		return BlackcombOnlineManager.Instance.Client.RemoteInspectClient.GetRemotePlayerWithId(userId).inventoryTalismans.ToList<IItemDataProvider>();
	}

	public static BlackcombRemoteCharacter GetRemoteCharacter(List<InventoryItemSummaryDto> rentalInstances)
	{
		List<IItemDataProvider> list = new List<IItemDataProvider>();
		List<IItemDataProvider> costumes = new List<IItemDataProvider>();
		BlackcombRemoteCharacter blackcombRemoteCharacter = new BlackcombRemoteCharacter();

		foreach (InventoryItemSummaryDto inventoryItemSummaryDto in rentalInstances)
		{
			InventoryItemSummaryWrapper inventoryItemSummaryWrapper = new InventoryItemSummaryWrapper(inventoryItemSummaryDto);
			// Slot ids go through Convert.ToInt64. If several items have slot 1, the last one
			// becomes characterData. Items that are neither talisman nor costume are dropped.
			if (Convert.ToInt64(inventoryItemSummaryWrapper.ItemSlot_Id) == 1L)
			{
				blackcombRemoteCharacter.characterData = inventoryItemSummaryWrapper;
			}
			else if (SlotId.IsCharacterTalisman(new long?(Convert.ToInt64(inventoryItemSummaryWrapper.ItemSlot_Id))))
			{
				list.Add(inventoryItemSummaryWrapper);
			}
			else if (SlotId.IsCostume(new long?(Convert.ToInt64(inventoryItemSummaryWrapper.ItemSlot_Id))))
			{
				costumes.Add(inventoryItemSummaryWrapper);
			}
		}
		blackcombRemoteCharacter.talismanData = list.ToArray();
		blackcombRemoteCharacter.costumeData = costumes.ToArray();
		return blackcombRemoteCharacter;
	}

	public static BlackcombRemoteCharacter ExtractRemoteCharacter(UserInfo userInfo)
	{
		IItemDataProvider[] repCharacterSummaryInstances = RemoteInventoryTools.GetRepCharacterSummaryInstances(userInfo);
		BlackcombRemoteCharacter blackcombRemoteCharacter = new BlackcombRemoteCharacter();
		List<IItemDataProvider> list = new List<IItemDataProvider>();
		List<IItemDataProvider> costumes = new List<IItemDataProvider>();
		foreach (IItemDataProvider itemDataProvider in repCharacterSummaryInstances)
		{
			// Unlike GetRemoteCharacter, there is no costume test here: every item that is neither
			// slot 1 nor a talisman goes into costumeData.
			if (itemDataProvider.ItemSlot_Id.Equals(1L))
			{
				blackcombRemoteCharacter.characterData = itemDataProvider;
			}
			else if (SlotId.IsCharacterTalisman(itemDataProvider.ItemSlot_Id))
			{
				list.Add(itemDataProvider);
			}
			else
			{
				costumes.Add(itemDataProvider);
			}
		}
		blackcombRemoteCharacter.talismanData = list.ToArray();
		blackcombRemoteCharacter.costumeData = costumes.ToArray();
		return blackcombRemoteCharacter;
	}

	public static Dictionary<long, BlackcombRemoteCharacter> GetTrooperTeamSlotDictionary()
	{
		Dictionary<long, BlackcombRemoteCharacter> dictionary = new Dictionary<long, BlackcombRemoteCharacter>();
		// With no rentals, an empty dictionary is returned.
		if (BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals == null)
		{
			return dictionary;
		}
		using (Dictionary<long, UserInfo>.Enumerator enumerator = BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals.GetEnumerator())
		{
            while (enumerator.MoveNext())
			{
				KeyValuePair<long, UserInfo> keyValuePair = enumerator.Current;
				// Each rental key maps to the character built from that user's meta entry, and a
				// repeated key overwrites the earlier one.
				dictionary[keyValuePair.Key] = RemoteInventoryTools.ExtractRemoteCharacter(keyValuePair.Value);
			}
		}
		return dictionary;
	}

	public static IItemDataProvider[] GetRepCharacterSummaryInstances(UserInfo userInfo)
	{
		// Reads the meta entry under the key 010001 as a JSON array with JsonFx and wraps each
		// summary so it can serve as an IItemDataProvider.
		InventoryItemSummaryDto[] array = JsonFx.Json.JsonReader.Deserialize<InventoryItemSummaryDto[]>(userInfo.meta["010001"]);
		List<InventoryItemSummaryWrapper> list = new List<InventoryItemSummaryWrapper>();
		foreach (InventoryItemSummaryDto inventoryItemSummaryDto in array)
		{
			list.Add(new InventoryItemSummaryWrapper(inventoryItemSummaryDto));
		}
		return list.ToArray();
	}

	public static Dictionary<long, IItemDataProvider> GetAllTalismansForCharacter(long userId, long itemInstanceId)
	{
		BlackcombRemoteCharacter characterById = RemoteInventoryTools.GetCharacterById(userId, itemInstanceId);
		Dictionary<long, IItemDataProvider> dictionary = new Dictionary<long, IItemDataProvider>();
		// An unknown character is logged, and an empty dictionary is returned.
		if (characterById == null)
		{
			GARLETORDebug.LogError(string.Format("Could not find item {0} within the player's inventory.", itemInstanceId));
			return dictionary;
		}
		// There is one entry per CHARACTER_TALISMAN_SLOTS element, keyed from 101 upward: i = 0
		// gives 101 and i = 3 gives 104. Each value is taken from talismanData at the same
		// position, so talismanData must hold at least that many items.
		for (int i = 0; i < SlotId.CHARACTER_TALISMAN_SLOTS.Length; i++)
		{
			dictionary.Add((long)(i + 101), characterById.talismanData[i]);
		}
		return dictionary;
	}

	public static BlackcombRemoteCharacter GetCharacterById(long userId, long itemInstanceId)
	{
		BlackcombRemotePlayer remotePlayerByUserId = RemoteInventoryTools.GetRemotePlayerByUserId(userId);
		// Returns the first character whose characterData.Id matches, or null when none does.
		foreach (BlackcombRemoteCharacter blackcombRemoteCharacter in remotePlayerByUserId.characters)
		{
			if (blackcombRemoteCharacter.characterData.Id == itemInstanceId)
			{
				return blackcombRemoteCharacter;
			}
		}
		return null;
	}

	public static IItemDataProvider GetRepCharItemDataProvider(UserInfo userInfo)
	{
		IItemDataProvider[] repCharacterSummaryInstances = RemoteInventoryTools.GetRepCharacterSummaryInstances(userInfo);
		foreach (IItemDataProvider itemDataProvider in repCharacterSummaryInstances)
		{
			// Returns the first summary with slot 1, or null.
			if (Convert.ToInt64(itemDataProvider.ItemSlot_Id) == 1L)
			{
				return itemDataProvider;
			}
		}
		return null;
	}

	public static bool IsLocked(string metaString)
	{
		// The meta string is parsed into a map by MetaHelper, and InventoryClient then decides
		// from that map.
		Dictionary<string, string> metaMap = MetaHelper.GetMetaMap(metaString);
		return BlackcombOnlineManager.Instance.Client.InventoryClient.IsItemLocked(metaMap);
	}

	public static bool IsRepCharacter(string metaString)
	{
		Dictionary<string, string> metaMap = MetaHelper.GetMetaMap(metaString);
		return BlackcombOnlineManager.Instance.Client.InventoryClient.IsRepCharacter(metaMap);
	}
}
