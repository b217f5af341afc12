/*
 * Static helpers that read the local player's inventory through the item transaction client held
 * by the online manager singleton, and convert between party forms. A party is six nullable slot
 * sequences in a fixed order, three eddies then three allies; it round-trips through a
 * comma-joined string, a six-element array and a PlayerPartyRecord, and team slot numbers 0 to 5
 * follow the same order. Lookups wrap ItemInstanceDTO results in ItemInstanceWrapper so callers
 * can work through IItemDataProvider, and most list getters turn a null client result into an
 * empty list. BuildSimPlayer gathers characters, talismans, costumes and ability levels into a
 * simulation record, letting remote troopers replace local characters position by position.
 * Methods that reach the client assume the manager and its client already exist; only
 * GetAllCharacters checks for them first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using online.client.services.itemtx;
using online.common.services.itemtx;
using blackcomb.client;
using online.common.services.photon;
using blackcomb.common;
using blackcomb.common.services.players;
using blackcomb.client.services.inventory;
using blackcomb.common.services.inventory;
using blackcomb.common.services.inspect;

/// <summary>
/// Holds no fields, so every result is gathered through client calls made during that call.
/// </summary>
public static class InventoryTools
{
    /// <summary>
    /// Number of talisman slots per character, and also the length used for the party array parsed
    /// from a string. The talisman loops below add 0 to 5 to TALISMAN_SLOT_0, so they rely on the
    /// six talisman slot ids being consecutive.
    /// </summary>
    public const int TALISMAN_SLOT_COUNT = 6;
    /// <summary>
    /// Sizes of the eddie and ally arrays that BuildSimPlayer fills, matching the three eddie and
    /// three ally fields of a party.
    /// </summary>
    public const int ASSIGNED_EDDIE_COUNT = 3;
    public const int ASSIGNED_ALLY_COUNT = 3;
    public const int IMPORTANT_ITEM_STAR_LEVEL_4 = 4;
    public const int IMPORTANT_ITEM_STAR_LEVEL_3 = 3;
    public const int IMPORTANT_ITEM_LEVEL = 10;
    public const int ITEM_MAX_STAR_LEVEL = 5;

    /// <summary>
    /// Returns six entries in party order, with eddies at indices 0 to 2 and allies at 3 to 5, and
    /// null wherever a slot is empty or has no instance. Each index therefore matches the number
    /// GetTeamSlotNumber gives for that position. When ignoreNonPVEAllies is true, index 5 is
    /// always null.
    /// </summary>
    public static IItemDataProvider[] GetAssignedCharacters(BlackcombPartyDTO party, bool ignoreNonPVEAllies)
    {
        List<IItemDataProvider> characters = new List<IItemDataProvider>();
        characters.AddRange(GetAssignedEddies(party));
        characters.AddRange(GetAssignedAllies(party, ignoreNonPVEAllies));
        return characters.ToArray();
    }

    /// <summary>
    /// Each filled sequence is looked up under slot id 1. A missing sequence, or a sequence with no
    /// instance there, gives null, so the array always has exactly three entries.
    /// </summary>
    public static IItemDataProvider[] GetAssignedEddies(BlackcombPartyDTO party)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;

        IItemDataProvider eddie1 = party.eddie1SlotSequence == null ? null : GetItemDataProviderBySlotSequence(1, party.eddie1SlotSequence.Value);
        IItemDataProvider eddie2 = party.eddie2SlotSequence == null ? null : GetItemDataProviderBySlotSequence(1, party.eddie2SlotSequence.Value);
        IItemDataProvider eddie3 = party.eddie3SlotSequence == null ? null : GetItemDataProviderBySlotSequence(1, party.eddie3SlotSequence.Value);

        return new IItemDataProvider[] { eddie1, eddie2, eddie3 };
    }

    /// <summary>
    /// The first two allies are looked up whenever their sequences are set. The third ally is
    /// dropped when ignoreNonPVEAllies is true, even if its sequence is filled.
    /// </summary>
    public static IItemDataProvider[] GetAssignedAllies(BlackcombPartyDTO party, bool ignoreNonPVEAllies)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;

        IItemDataProvider ally1 = party.ally1SlotSequence == null ? null : GetItemDataProviderBySlotSequence(1, party.ally1SlotSequence.Value);
        IItemDataProvider ally2 = party.ally2SlotSequence == null ? null : GetItemDataProviderBySlotSequence(1, party.ally2SlotSequence.Value);
        IItemDataProvider ally3 = (party.ally3SlotSequence == null || ignoreNonPVEAllies) ? null : GetItemDataProviderBySlotSequence(1, party.ally3SlotSequence.Value);

        return new IItemDataProvider[] { ally1, ally2, ally3 };
    }
    
	/// <summary>
	/// Unlike GetAssignedCharacters, this skips empty slots instead of padding them, so list
	/// positions do not match team slots. For example, a party with only eddie1 and ally1 filled
	/// gives a two-entry list. Lookups go through the character slot. A filled sequence with no
	/// instance there still adds a null entry.
	/// </summary>
	public static List<ItemInstanceDTO> GetCharactersFromMatchParty(BlackcombPartyDTO party)
	{
		List<ItemInstanceDTO> characters = new List<ItemInstanceDTO>();
		if (party.eddie1SlotSequence.HasValue) characters.Add(GetCharacterAtSlotSequence(party.eddie1SlotSequence.Value));
		if (party.eddie2SlotSequence.HasValue) characters.Add(GetCharacterAtSlotSequence(party.eddie2SlotSequence.Value));
		if (party.eddie3SlotSequence.HasValue) characters.Add(GetCharacterAtSlotSequence(party.eddie3SlotSequence.Value));
		if (party.ally1SlotSequence.HasValue) characters.Add(GetCharacterAtSlotSequence(party.ally1SlotSequence.Value));
		if (party.ally2SlotSequence.HasValue) characters.Add(GetCharacterAtSlotSequence(party.ally2SlotSequence.Value));
		if (party.ally3SlotSequence.HasValue) characters.Add(GetCharacterAtSlotSequence(party.ally3SlotSequence.Value));
		return characters;
	}

    /// <summary>
    /// Finds which of the six positions holds the given character by comparing slot sequences. It
    /// returns 0 to 5 in eddie-then-ally order, or -1 when there is no match. The checks run in
    /// order and the first match wins, so a sequence stored in two positions resolves to the lower
    /// number.
    /// </summary>
    public static int GetTeamSlotNumber(blackcomb.common.services.players.BlackcombPartyDTO party, IItemDataProvider charDataProvider)
    {
        if (party.eddie1SlotSequence == charDataProvider.ItemSlot_Sequence && party.eddie1SlotSequence != null) return 0;
        if (party.eddie2SlotSequence == charDataProvider.ItemSlot_Sequence && party.eddie2SlotSequence != null) return 1;
        if (party.eddie3SlotSequence == charDataProvider.ItemSlot_Sequence && party.eddie3SlotSequence != null) return 2;
        if (party.ally1SlotSequence == charDataProvider.ItemSlot_Sequence && party.ally1SlotSequence != null) return 3;
        if (party.ally2SlotSequence == charDataProvider.ItemSlot_Sequence && party.ally2SlotSequence != null) return 4;
        if (party.ally3SlotSequence == charDataProvider.ItemSlot_Sequence && party.ally3SlotSequence != null) return 5;

        return -1;
    }

    /// <summary>
    /// Matches by item definition instead of by instance, so two owned copies of the same character
    /// both resolve to the first filled position holding that definition. Each filled position
    /// costs one client lookup under slot id 1. Position 5 is never checked when ignoreNonPVEAllies
    /// is set.
    /// </summary>
    public static int GetTeamSlotNumber(blackcomb.common.services.players.BlackcombPartyDTO party, int itemDefId, bool ignoreNonPVEAllies)
    {
        if (party.eddie1SlotSequence != null)
        {
            if (GetItemDataProviderBySlotSequence(1, party.eddie1SlotSequence.Value).ItemDef_Id == itemDefId)
            {
                return 0;
            }
        }
        if (party.eddie2SlotSequence != null)
        {
            if (GetItemDataProviderBySlotSequence(1, party.eddie2SlotSequence.Value).ItemDef_Id == itemDefId)
            {
                return 1;
            }
        }
        if (party.eddie3SlotSequence != null)
        {
            if (GetItemDataProviderBySlotSequence(1, party.eddie3SlotSequence.Value).ItemDef_Id == itemDefId)
            {
                return 2;
            }
        }
        if (party.ally1SlotSequence != null)
        {
            if (GetItemDataProviderBySlotSequence(1, party.ally1SlotSequence.Value).ItemDef_Id == itemDefId)
            {
                return 3;
            }
        }
        if (party.ally2SlotSequence != null)
        {
            if (GetItemDataProviderBySlotSequence(1, party.ally2SlotSequence.Value).ItemDef_Id == itemDefId)
            {
                return 4;
            }
        }
        if (party.ally3SlotSequence != null && !ignoreNonPVEAllies)
        {
            if (GetItemDataProviderBySlotSequence(1, party.ally3SlotSequence.Value).ItemDef_Id == itemDefId)
            {
                return 5;
            }
        }
        return -1;
    }

    /// <summary>
    /// Serialises the six sequences in party order. A null entry becomes an empty string through
    /// Nullable.ToString, so a party with only eddie1 = 42 gives "42,,,,,". GetPartyDTO(string)
    /// reverses this.
    /// </summary>
    public static string GetPartyString(BlackcombPartyDTO party)
    {
        long?[] parties = GetSequenceIds(party);
        string[] parties_str = new string[parties.Length];
        for (int i = 0; i < parties.Length; i++)
        {
            parties_str[i] = parties[i].ToString();
        }

        return string.Join(",", parties_str);
    }


    // expect 6 strings
    public static BlackcombPartyDTO GetPartyDTO(string partyString)
    {
        // An empty string means no party at all and yields null, not a party whose six slots are
        // all null.
        if (partyString == string.Empty) return null;
        // Split keeps empty fields, so "42,,,,," gives six parts. Only the first six parts are
        // read, and a string with fewer than six parts fails when indexed, as the existing comment
        // expects.
        string[] strings = partyString.Split(',');
        long?[] parties = new long?[TALISMAN_SLOT_COUNT];
        for (int i = 0; i < parties.Length; i++)
        {
            // An empty part marks an empty slot and stays null; it is not parsed as zero.
            if (strings[i] == string.Empty) { parties[i] = null; continue; }

            parties[i] = FastParse.parseInt64(strings[i]);
        }

        return GetPartyDTO(parties);
    }

    /// <summary>
    /// This fixed order (eddie1 to eddie3, then ally1 to ally3) is the contract shared by
    /// GetPartyString, GetPartyDTO(long?[]) and the team slot numbers.
    /// </summary>
    public static long?[] GetSequenceIds(BlackcombPartyDTO party)
    {
        long?[] longs = new long?[] { party.eddie1SlotSequence, party.eddie2SlotSequence, party.eddie3SlotSequence, party.ally1SlotSequence, party.ally2SlotSequence, party.ally3SlotSequence };
        return longs;
    }

    // expect array size of 6
    public static BlackcombPartyDTO GetPartyDTO(long?[] sequenceIds)
    {
        BlackcombPartyDTO party = new BlackcombPartyDTO()
        {
            eddie1SlotSequence = sequenceIds[0],
            eddie2SlotSequence = sequenceIds[1],
            eddie3SlotSequence = sequenceIds[2],
            ally1SlotSequence = sequenceIds[3],
            ally2SlotSequence = sequenceIds[4],
            ally3SlotSequence = sequenceIds[5],
        };
        return party;
    }

    /// <summary>
    /// Rebuilds a party from a simulation record by finding, for each assigned character
    /// definition, the slot sequence of an owned instance. A missing record entry, or a definition
    /// with no owned instance, gives -1 rather than null. Empty positions are therefore marked
    /// differently here than in a party parsed by GetPartyDTO(string).
    /// </summary>
    public static BlackcombPartyDTO GetPartyDTO(PlayerPartyRecord party) {
        BlackcombPartyDTO partyDTO = new BlackcombPartyDTO()
        {
            eddie1SlotSequence = GetSlotSequence(party.assignedEddies, 0),
            eddie2SlotSequence = GetSlotSequence(party.assignedEddies, 1),
            eddie3SlotSequence = GetSlotSequence(party.assignedEddies, 2),

            ally1SlotSequence = GetSlotSequence(party.assignedAllies, 0),
            ally2SlotSequence = GetSlotSequence(party.assignedAllies, 1),
            ally3SlotSequence = GetSlotSequence(party.assignedAllies, 2),
        };

        return partyDTO;
    }

    /// <summary>
    /// Checks bounds on the array. A null array or an out-of-range index gives -1. The index is
    /// passed on because it is also used to pick among owned copies.
    /// </summary>
    private static long GetSlotSequence(BattleCharacter[] assignedCharacters, int index)
    {
        if (assignedCharacters != null && assignedCharacters.Length > index && index >= 0)
        {
            return GetSlotSequence(assignedCharacters[index], index);
        }

        return -1;
    }

    /// <summary>
    /// A null character in the record gives -1 without any client lookup.
    /// </summary>
    private static long GetSlotSequence(BattleCharacter assignedCharacter, int index)
    {
        if (assignedCharacter != null)
        {
            return GetSlotSequence(assignedCharacter.characterDefId, index);
        }

        return -1;
    }

    /// <summary>
    /// The position index doubles as a choice among owned copies of the definition. With two copies
    /// owned, position 1 takes the second copy, while position 2 falls back to the first because
    /// index 2 is out of range. With no copy owned, the result is -1.
    /// </summary>
    private static long GetSlotSequence(long characterDefId, int index)
    {
        List<IItemDataProvider> itemDatas = GetItemDataProvidersByItemDefId(characterDefId);

        if (index >= itemDatas.Count || index < 0)
            index = 0;

        if (itemDatas.Count > 0)
        {
            return itemDatas[index].ItemSlot_Sequence;
        }

        return -1;
    }


    /// <summary>
    /// Always returns six entries keyed by talisman slot id. An empty slot keeps its key with a
    /// null value, which HasEquippedTalismans checks for. Each entry is a separate client lookup
    /// scoped by the character's slot sequence.
    /// </summary>
    public static Dictionary<long, ItemInstanceDTO> GetAllTalismansForCharacter(ItemInstanceDTO character)
    {
        ItemTxClient tempItemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        return new Dictionary<long, ItemInstanceDTO>()
		{
			{SlotId.TALISMAN_SLOT_0, tempItemTxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_0, character.itemSlotSequence)},
			{SlotId.TALISMAN_SLOT_1, tempItemTxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_1, character.itemSlotSequence)},
			{SlotId.TALISMAN_SLOT_2, tempItemTxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_2, character.itemSlotSequence)},
			{SlotId.TALISMAN_SLOT_3, tempItemTxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_3, character.itemSlotSequence)},
			{SlotId.TALISMAN_SLOT_4, tempItemTxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_4, character.itemSlotSequence)},
			{SlotId.TALISMAN_SLOT_5, tempItemTxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_5, character.itemSlotSequence)}
        };
    }

    /// <summary>
    /// Returns true as soon as any of the six talisman slots yields an instance, and false when all
    /// six are null.
    /// </summary>
    public static bool HasEquippedTalismans(ItemInstanceDTO character)
    {
        Dictionary<long, ItemInstanceDTO> talismans = InventoryTools.GetAllTalismansForCharacter(character);
        foreach (var KVP in talismans)
        {
            if (KVP.Value != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts eddies among every character-tagged instance, overflow included. For each instance it
    /// looks up the character definition in the sim data and checks its agentType, so the cost is
    /// one definition lookup per owned character.
    /// </summary>
    public static int GetAllEddiesCountWithOverflow(SimDataManager dataManager)
    {
        List<ItemInstanceDTO> characters = InventoryTools.GetAllCharactersWithOverFlow();
        int eddieCount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            SimCharacterDefinition creatureDef = (SimCharacterDefinition)dataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)(characters[i]).itemDef_id, 1);

            if (creatureDef.agentType == AgentTypes.Eddie)
            {
                eddieCount++;
            }
        }
        return eddieCount;
    }

    /// <summary>
    /// A character with no slot id gets an empty array. Otherwise the array always has six entries
    /// indexed by talisman slot offset, with -1 for an empty slot. For example, a talisman only in
    /// the third slot gives {-1, -1, id, -1, -1, -1}.
    /// </summary>
    public static long[] GetAllTalismanDefIdsForCharacter(ItemInstanceDTO eddie)
    {
        if (eddie.itemSlot_id == null)
            return new long[0];

        long characterSlotSequence = eddie.itemSlotSequence;
        ItemTxClient itemtxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        long[] talismanDefIds = new long[TALISMAN_SLOT_COUNT];
        for (int i = 0; i < TALISMAN_SLOT_COUNT; i++)
        {
            // The talisman slot id is computed as TALISMAN_SLOT_0 + i, while the character's own
            // slot sequence identifies which character's slots are read.
            ItemInstanceDTO talisman = itemtxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_0 + i, characterSlotSequence);
            if (talisman != null)
            {
                talismanDefIds[i] = talisman.itemDef_id;
            }
            else
            {
                talismanDefIds[i] = -1;
            }
        }
        return talismanDefIds;
    }

    /// <summary>
    /// Walks the same six slots as the DTO overload but records each talisman's definition id and
    /// level. Empty slots keep the array's default element instead of a -1 marker, and a character
    /// with no slot id gets an empty array.
    /// </summary>
    public static TalismanDefInfo[] GetAllTalismanDefIdsForCharacter(IItemDataProvider eddie)
    {
        if (eddie.ItemSlot_Id == null)
            return new TalismanDefInfo[0];

        long characterSlotSequence = eddie.ItemSlot_Sequence;
        ItemTxClient itemtxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        TalismanDefInfo[] talismanDefIds = new TalismanDefInfo[TALISMAN_SLOT_COUNT];
        for (int i = 0; i < TALISMAN_SLOT_COUNT; i++)
        {
            ItemInstanceDTO talisman = itemtxClient.GetItemInstanceFromSlotSequence(SlotId.TALISMAN_SLOT_0 + i, characterSlotSequence);
            if (talisman != null)
            {
                talismanDefIds[i] = new TalismanDefInfo()
                {
                    talismanDefId = talisman.itemDef_id,
                    talismanDefLevel = talisman.level
                };
            }
        }
        return talismanDefIds;
    }

    /// <summary>
    /// For a remote trooper, talismans come from the trooper's own talismanData list instead of
    /// client lookups. The result is as long as that list and has no placeholders for empty slots.
    /// It is empty when the trooper's character data has no slot id.
    /// </summary>
    public static TalismanDefInfo[] GetAllTalismanDefInfosForCharacter(BlackcombRemoteCharacter trooper)
    {
        if (trooper.characterData.ItemSlot_Id == null)
        {
            return new TalismanDefInfo[0];
        }
        List<TalismanDefInfo> talismanDefInfos = new List<TalismanDefInfo>();
        foreach (IItemDataProvider talismanData in trooper.talismanData)
        {
            TalismanDefInfo talismanDefInfo = new TalismanDefInfo();
            talismanDefInfo.talismanDefId = System.Convert.ToInt64(talismanData.ItemDef_Id);
            talismanDefInfo.talismanDefLevel = System.Convert.ToInt32(talismanData.Level);
            talismanDefInfos.Add(talismanDefInfo);
        }
        return talismanDefInfos.ToArray();
    }

    /// <summary>
    /// Collects costume definition ids in CHARACTER_COSTUME_SLOTS order and skips empty slots. The
    /// result is compact, so its positions do not identify slots. A character with no slot id gets
    /// an empty array.
    /// </summary>
    public static long[] GetAllCostumeDefIdsForCharacter(IItemDataProvider eddie)
    {
        if (eddie.ItemSlot_Id == null)
            return new long[0];

        long characterSlotSequence = eddie.ItemSlot_Sequence;
        List<long> costumeIds = new List<long>();
        for (int i = 0; i < SlotId.CHARACTER_COSTUME_SLOTS.Length; i++)
        {
            IItemDataProvider costume = InventoryTools.GetItemDataProviderBySlotSequence(SlotId.CHARACTER_COSTUME_SLOTS[i], characterSlotSequence);
            if (costume != null)
            {
                costumeIds.Add(costume.ItemDef_Id);
            }
        }
        return costumeIds.ToArray();
    }

    /// <summary>
    /// Works like the provider overload, except that it reads DTOs straight from the client instead
    /// of going through wrappers.
    /// </summary>
    public static long[] GetAllCostumeDefIdsForCharacter(ItemInstanceDTO eddie)
    {
        if (eddie.itemSlot_id == null)
            return new long[0];

        long characterSlotSequence = eddie.itemSlotSequence;
        ItemTxClient itemtxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        List<long> costumeIds = new List<long>();
        for (int i = 0; i < SlotId.CHARACTER_COSTUME_SLOTS.Length; i++)
        {
            ItemInstanceDTO costume = itemtxClient.GetItemInstanceFromSlotSequence(SlotId.CHARACTER_COSTUME_SLOTS[i], characterSlotSequence);
            if (costume != null)
            {
                costumeIds.Add(costume.itemDef_id);
            }
        }
        return costumeIds.ToArray();
    }

    /// <summary>
    /// Reads costumes from the trooper's costumeData list and drops null entries, so the result
    /// contains only present costume parts.
    /// </summary>
    public static long[] GetAllCostumeDefIdsForCharacter(BlackcombRemoteCharacter trooper)
    {
        if (trooper.characterData.ItemSlot_Id == null)
        {
            return new long[0];
        }
        List<long> costumeIds = new List<long>();
        foreach (IItemDataProvider costume in trooper.costumeData)
        {
            if (costume == null)
            {
                continue;
            }
            costumeIds.Add(costume.ItemDef_Id);
        }
        return costumeIds.ToArray();
    }

    /// <summary>
    /// With includeOverflow, the count comes from the character tag, which also covers characters
    /// in the overflow slot (GetOverflowItemDataProvidersByTag filters that same tag list for
    /// them). Without it, only characters in the character slot are counted. A null list counts as
    /// zero.
    /// </summary>
    public static int GetCharacterCount(bool includeOverflow = false)
    {
        ItemTxClient tempItemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var list = includeOverflow ? tempItemTxClient.GetItemInstancesByTag(TagId.CHARACTER) : tempItemTxClient.GetItemInstancesFromSlotNo(SlotId.CHARACTER_SLOT);
        return list == null ? 0 : list.Count;
    }

    /// <summary>
    /// Counts every talisman-tagged instance, whether equipped, owned or in overflow.
    /// </summary>
    public static int GetTalismanCount()
    {
        ItemTxClient tempItemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var list = tempItemTxClient.GetItemInstancesByTag(TagId.TALISMAN);
        return list == null ? 0 : list.Count;
    }

    /// <summary>
    /// This is the one getter that checks for a missing manager, client or item client, and for an
    /// item client that is not yet initialised. In those cases, and when the client returns null,
    /// it gives an empty list, so its result is never null.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllCharacters()
    {
        if (BlackcombOnlineManager.Instance != null && BlackcombOnlineManager.Instance.Client != null && BlackcombOnlineManager.Instance.Client.ItemTxClient != null && BlackcombOnlineManager.Instance.Client.ItemTxClient.initialized)
        {
            ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
            var list = txClient.GetItemInstancesFromSlotNo(SlotId.CHARACTER_SLOT);
            return list == null ? new List<ItemInstanceDTO>() : list;
        }
        else
        {
            return new List<ItemInstanceDTO>();
        }
    }

    /// <summary>
    /// Wrapped form of the instances in the character slot; characters in overflow are not
    /// included.
    /// </summary>
    public static List<IItemDataProvider> GetAllCharacterDataProviders()
    {
        return GetItemDataProvidersBySlotId(SlotId.CHARACTER_SLOT);
    }

    /// <summary>
    /// Queries by tag instead of slot, which is what brings overflowed characters into the result.
    /// A null result becomes an empty list.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllCharactersWithOverFlow()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var characterInstances = txClient.GetItemInstancesByTag(TagId.CHARACTER);
        return characterInstances == null ? new List<ItemInstanceDTO>(0) : characterInstances;
    }

    /// <summary>
    /// Same tag query as GetAllCharactersWithOverFlow, but returns wrapped providers.
    /// </summary>
    public static List<IItemDataProvider> GetAllCharactersWithOverFlow2()
    {
        return GetItemDataProvidersByTag(TagId.CHARACTER);
    }

    /// <summary>
    /// Returns every talisman-tagged instance regardless of slot, or an empty list.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllTalisman()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var talismanInstances = txClient.GetItemInstancesByTag(TagId.TALISMAN);
        return talismanInstances == null ? new List<ItemInstanceDTO>(0) : talismanInstances;
    }

    /// <summary>
    /// Wrapped counterpart of GetAllTalisman.
    /// </summary>
    public static List<IItemDataProvider> GetAllTalisman2()
    {
        return GetItemDataProvidersByTag(TagId.TALISMAN);
    }

    /// <summary>
    /// Wraps the client's first instance of the definition, or returns null when it has none.
    /// </summary>
    public static IItemDataProvider GetFirstItemDataProviderByItemDefId(long itemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        ItemInstanceDTO dto = txClient.GetFirstItemInstanceFromItemDefId(itemDefId);

        if (dto == null)
            return null;

        return new ItemInstanceWrapper(dto);
    }


    /// <summary>
    /// Wraps every owned instance of a definition. The client fills the list through an out
    /// parameter, and a null list becomes an empty one here.
    /// </summary>
    public static List<IItemDataProvider> GetItemDataProvidersByItemDefId(long itemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        List<ItemInstanceDTO> instances;
        txClient.GetItemInstancesFromItemDefId(itemDefId, out instances);

        if (instances == null)
            return new List<IItemDataProvider>(0);

        List<IItemDataProvider> wrapperProviders = new List<IItemDataProvider>();
        foreach (ItemInstanceDTO instanceDTO in instances)
            wrapperProviders.Add(new ItemInstanceWrapper(instanceDTO));

        return wrapperProviders;
    }

    /// <summary>
    /// Each call creates new wrappers, so providers from separate calls are distinct objects even
    /// when they wrap the same instance. A null client result becomes an empty list.
    /// </summary>
    public static List<IItemDataProvider> GetItemDataProvidersByTag(long tagId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        List<ItemInstanceDTO> instances = txClient.GetItemInstancesByTag(tagId);

        if (instances == null)
            return new List<IItemDataProvider>(0);

        List<IItemDataProvider> wrapperProviders = new List<IItemDataProvider>();
        foreach (ItemInstanceDTO instanceDTO in instances)
            wrapperProviders.Add(new ItemInstanceWrapper(instanceDTO));

        return wrapperProviders;
    }

    /// <summary>
    /// Counts everything in the overflow slot, whatever its type or tag.
    /// </summary>
    public static int GetOverflowItemCount()
    {
        List<IItemDataProvider> itemInstances = GetItemDataProvidersBySlotId(SlotId.OVERFLOW_SLOT);

        return itemInstances.Count;
    }

    /// <summary>
    /// Keeps only the tagged instances whose slot id equals the overflow slot. An instance with a
    /// null slot id never matches, because the lifted comparison with a nullable is false.
    /// </summary>
    public static List<IItemDataProvider> GetOverflowItemDataProvidersByTag(long tagId)
    {
        List<IItemDataProvider> itemInstances = GetItemDataProvidersByTag(tagId);

        List<IItemDataProvider> overflowInstances = new List<IItemDataProvider>();
        foreach (IItemDataProvider itemInstance in itemInstances)
        {
            if (itemInstance.ItemSlot_Id == SlotId.OVERFLOW_SLOT)
            {
                overflowInstances.Add(itemInstance);
            }
        }

        return overflowInstances;
    }

    /// <summary>
    /// The slot id is nullable and is passed to the client as given. A null client result becomes
    /// an empty list.
    /// </summary>
    public static List<IItemDataProvider> GetItemDataProvidersBySlotId(long? slotId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        List<ItemInstanceDTO> instances = txClient.GetItemInstancesFromSlotNo(slotId);

        if (instances == null)
            return new List<IItemDataProvider>(0);

        List<IItemDataProvider> wrapperProviders = new List<IItemDataProvider>();
        foreach (ItemInstanceDTO instanceDTO in instances)
            wrapperProviders.Add(new ItemInstanceWrapper(instanceDTO));

        return wrapperProviders;
    }

    /// <summary>
    /// A slot id plus a sequence identifies one slot position. For per-character slots such as
    /// talismans and costumes, callers pass the owning character's slot sequence. Returns null when
    /// nothing is found there.
    /// </summary>
    public static IItemDataProvider GetItemDataProviderBySlotSequence(long? slotId, long slotSequence)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        ItemInstanceDTO instance = txClient.GetItemInstanceFromSlotSequence(slotId, slotSequence);
        if (instance == null)
            return null;

        return new ItemInstanceWrapper(instance);
    }

    /// <summary>
    /// Counts a talisman as unequipped when it sits in the owned-talisman slot or in overflow. A
    /// talisman in any other slot, such as one of a character's talisman slots, is left out.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllUnEquippedTalisman()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var talismanInstances = txClient.GetItemInstancesByTag(TagId.TALISMAN);
        if (talismanInstances == null)
        {
            talismanInstances = new List<ItemInstanceDTO>(0);
        }
        var unequippedTalismanInstances = talismanInstances.Where(x => x.itemSlot_id == SlotId.TALISMAN_SLOT_OWNED ||
                                                                       x.itemSlot_id == SlotId.OVERFLOW_SLOT);

        if (unequippedTalismanInstances == null)
            unequippedTalismanInstances = new List<ItemInstanceDTO>(0);

        return unequippedTalismanInstances.ToList();
    }
    /// <summary>
    /// Wrapped counterpart of the DTO overload. It still always has six keys, with null values for
    /// empty slots.
    /// </summary>
    public static Dictionary<long, IItemDataProvider> GetAllTalismansForCharacter(IItemDataProvider character)
    {
        return new Dictionary<long, IItemDataProvider>()
		{
			{SlotId.TALISMAN_SLOT_0, GetItemDataProviderBySlotSequence(SlotId.TALISMAN_SLOT_0, character.ItemSlot_Sequence)},
			{SlotId.TALISMAN_SLOT_1, GetItemDataProviderBySlotSequence(SlotId.TALISMAN_SLOT_1, character.ItemSlot_Sequence)},
			{SlotId.TALISMAN_SLOT_2, GetItemDataProviderBySlotSequence(SlotId.TALISMAN_SLOT_2, character.ItemSlot_Sequence)},
			{SlotId.TALISMAN_SLOT_3, GetItemDataProviderBySlotSequence(SlotId.TALISMAN_SLOT_3, character.ItemSlot_Sequence)},
			{SlotId.TALISMAN_SLOT_4, GetItemDataProviderBySlotSequence(SlotId.TALISMAN_SLOT_4, character.ItemSlot_Sequence)},
			{SlotId.TALISMAN_SLOT_5, GetItemDataProviderBySlotSequence(SlotId.TALISMAN_SLOT_5, character.ItemSlot_Sequence)}
        };
    }

    /// <summary>
    /// Returns every echo-tagged instance, or an empty list when the client returns null.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllEchoes()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var echoInstances = txClient.GetItemInstancesByTag(TagId.ECHO);
        return echoInstances == null ? new List<ItemInstanceDTO>(0) : echoInstances;
    }

    /// <summary>
    /// Returns every rune-tagged instance, or an empty list when the client returns null.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllRunes()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var runeInstances = txClient.GetItemInstancesByTag(TagId.RUNE);
        return runeInstances == null ? new List<ItemInstanceDTO>(0) : runeInstances;
    }

    /// <summary>
    /// Returns every soul-tagged instance, or an empty list when the client returns null.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllSouls()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var echoInstances = txClient.GetItemInstancesByTag(TagId.SOUL);
        return echoInstances == null ? new List<ItemInstanceDTO>(0) : echoInstances;
    }

    /// <summary>
    /// Returns every fragment-tagged instance, or an empty list when the client returns null.
    /// </summary>
    public static List<ItemInstanceDTO> GetAllFragments()
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var echoInstances = txClient.GetItemInstancesByTag(TagId.FRAGMENT);
        return echoInstances == null ? new List<ItemInstanceDTO>(0) : echoInstances;
    }


    /// <summary>
    /// Returns the client's result unchanged, with no null fallback. IsLocked, IsDefending and
    /// IsRepCharacter check it for null before use.
    /// </summary>
    public static ItemInstanceDTO GetItemInstanceById(long instanceId)
    {
        return BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceByItemId(instanceId);
    }

    /// <summary>
    /// Same lookup as GetItemInstanceById, but wrapped; an unknown id gives null.
    /// </summary>
    public static IItemDataProvider GetItemDataProviderById(long instanceId)
    {
        ItemInstanceDTO instance = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceByItemId(instanceId);
        if (instance == null)
            return null;

        return new ItemInstanceWrapper(instance);
    }

    /// <summary>
    /// Reads the definition id straight from the lookup, so the id must belong to an owned
    /// instance.
    /// </summary>
    public static long GetItemDefIdFromInstanceId(long instanceId)
    {
        ItemInstanceDTO itemDTO = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceByItemId(instanceId);
        return itemDTO.itemDef_id;
    }

    /// <summary>
    /// Returns the instance's slot sequence; SetRepCharacter compares this value with the player's
    /// rep sequence.
    /// </summary>
    public static long GetSlotSequenceFromInstance(long instanceId)
    {
        ItemInstanceDTO itemDTO = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceByItemId(instanceId);
        return itemDTO.itemSlotSequence;
    }
  

    //using slot sequenceId (one from eddie itemInstance)
    public static ItemInstanceDTO GetCharacterAtSlotSequence(long? slotSeq)
    {
        // A null sequence returns null without calling the client. Otherwise the lookup is made in
        // the character slot.
        if (!slotSeq.HasValue)
            return null;

        ItemInstanceDTO itemInstance = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceFromSlotSequence(SlotId.CHARACTER_SLOT, slotSeq.Value);
        return itemInstance;
    }

    //using slot sequenceId (one from eddie itemInstance)
    public static IItemDataProvider GetCharacterDataProviderAtSlotSequence(long? slotSeq)
    {
        if (!slotSeq.HasValue)
            return null;

        // Reuses GetCharacterAtSlotSequence, so a sequence with no instance gives null through
        // GetCharacterDataProvider.
        ItemInstanceDTO itemInstance = GetCharacterAtSlotSequence(slotSeq);

        return GetCharacterDataProvider(itemInstance);
    }

    public static IItemDataProvider GetCharacterDataProvider(ItemInstanceDTO itemInstance)
    {
        // A null instance gives null instead of a wrapper around null.
        if (itemInstance == null)
            return null;

        return new ItemInstanceWrapper(itemInstance);
    }

    /// <summary>
    /// Checks every ingredient with a nonzero amount against AvailableStock. It keeps looping after
    /// a shortfall, so the result is false if any ingredient is short. For example, needing 3 of an
    /// item while owning 2 gives false, whatever the other ingredients are. Zero-amount entries are
    /// skipped without a lookup.
    /// </summary>
    public static bool HasEvolutionIngredients(SimRecipeDefinition evoRecipe)
    {
        bool hasIngredients = true;
        foreach (var ingredient in evoRecipe.Ingredients)
        {
            if (ingredient.Value == 0)
                continue;

            int cost = ingredient.Value;
            long available = AvailableStock(ingredient.Key.id);
            if (cost > available)
                hasIngredients = false;
        }
        return hasIngredients;
    }

    /// <summary>
    /// For a stackable definition the stock is the sum of quantities across all instances;
    /// otherwise it is the number of instances. For example, two stacks of 5 and 7 give 12, while
    /// three non-stackable copies give 3. No instances, or a null list, gives 0.
    /// </summary>
    public static long AvailableStock(long itemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        ItemDefDTO itemDef = txClient.GetItemDef(itemDefId);

        List<ItemInstanceDTO> itemInstances;
        txClient.GetItemInstancesFromItemDefId(itemDefId, out itemInstances);

        long numAvail = 0;
        if (itemInstances != null && itemInstances.Count > 0)
        {
            if (itemDef.isStackable)
            {
                foreach (var item in itemInstances)
                    numAvail += item.quantity;
            }
            else
            {
                numAvail = itemInstances.Count;
            }
        }

        return numAvail;
    }
    
    /// <summary>
    /// Sets abilityLevels on each record character, first from the local instance's meta when that
    /// party slot is set, then from the remote trooper's meta when one occupies the matching team
    /// slot. The trooper's values are written last, which matches the override order in
    /// BuildSimPlayer. The record's arrays must have a character at each position the party or
    /// trooper map fills.
    /// </summary>
    private static void GetAbilityLevelsForPlayer(BlackcombPartyDTO party, PlayerPartyRecord player, Dictionary<long, BlackcombRemoteCharacter> troopers)
    {
        BlackcombRemoteCharacter rc;
        if (party.eddie1SlotSequence != null)
        {
            GetAbilityLevelsFromMeta(player.assignedEddies[0], party.eddie1SlotSequence.Value);
        }

        if (troopers.TryGetValue(TrooperSlotIds.EDDIE1, out rc))
        {
            GetAbilityLevelsFromMeta(player.assignedEddies[0], rc);
        }

        if (party.eddie2SlotSequence != null)
        {
            GetAbilityLevelsFromMeta(player.assignedEddies[1], party.eddie2SlotSequence.Value);
        }

        if (troopers.TryGetValue(TrooperSlotIds.EDDIE2, out rc))
        {
            GetAbilityLevelsFromMeta(player.assignedEddies[1], rc);
        }

        if (party.eddie3SlotSequence != null)
        {
            GetAbilityLevelsFromMeta(player.assignedEddies[2], party.eddie3SlotSequence.Value);
        }

        if (troopers.TryGetValue(TrooperSlotIds.EDDIE3, out rc))
        {
            GetAbilityLevelsFromMeta(player.assignedEddies[2], rc);
        }

        if (party.ally1SlotSequence != null)
        {
            GetAbilityLevelsFromMeta(player.assignedAllies[0], party.ally1SlotSequence.Value);
        }

        if (troopers.TryGetValue(TrooperSlotIds.ALLY1, out rc))
        {
            GetAbilityLevelsFromMeta(player.assignedAllies[0], rc);
        }

        if (party.ally2SlotSequence != null)
        {
            GetAbilityLevelsFromMeta(player.assignedAllies[1], party.ally2SlotSequence.Value);
        }

        if (troopers.TryGetValue(TrooperSlotIds.ALLY2, out rc))
        {
            GetAbilityLevelsFromMeta(player.assignedAllies[1], rc);
        }

        if (party.ally3SlotSequence != null)
        {
            GetAbilityLevelsFromMeta(player.assignedAllies[2], party.ally3SlotSequence.Value);
        }

        if (troopers.TryGetValue(TrooperSlotIds.ALLY3, out rc))
        {
            GetAbilityLevelsFromMeta(player.assignedAllies[2], rc);
        }
    }

    /// <summary>
    /// Reads ability levels from the meta of the instance in the character slot. If no instance is
    /// found, the character keeps whatever levels it already had.
    /// </summary>
    private static void GetAbilityLevelsFromMeta(BattleCharacter character, long slotId)
    {
        ItemInstanceDTO instance = InventoryTools.GetCharacterAtSlotSequence(slotId);
        if (instance != null)
        {
            character.abilityLevels = CharacterHelper.GetAbilityLevelsFromMeta(instance);
        }
    }

    /// <summary>
    /// Parses the trooper's meta string into a key/value map first, then derives the ability levels
    /// from that map.
    /// </summary>
    private static void GetAbilityLevelsFromMeta(BattleCharacter character, BlackcombRemoteCharacter trooper)
    {
        Dictionary<string, string> meta = MetaHelper.GetMetaMap(trooper.characterData.Meta);

        character.abilityLevels = CharacterHelper.GetAbilityLevelsFromMeta(meta);
    }

    public static PlayerPartyRecord BuildSimPlayer(bool isPvp)
    {
        // PVP builds from the match manager's offense team; otherwise it uses the local player's
        // own party.
        BlackcombPartyDTO partyDTO = isPvp ? APVPMatchManager.Instance.OffenseTeam : BlackcombOnlineManager.Instance.Client.PlayerClient.Player.partyDTO;
        return BuildSimPlayer(partyDTO);
    }

    /// <summary>
    /// Builds a simulation record of three eddies and three allies. At each position the local
    /// character is written first and is then replaced when the trooper map holds that team slot,
    /// so troopers take precedence. Eddies get a time period by position (Past, Present, Future)
    /// and costume ids; allies get neither. A position with neither a local character nor a trooper
    /// stays null.
    /// </summary>
    public static PlayerPartyRecord BuildSimPlayer(BlackcombPartyDTO party)
    {
        EddieBattleCharacter[] assignedEddies = new EddieBattleCharacter[ASSIGNED_EDDIE_COUNT];
        BattleCharacter[] assignedAllies = new BattleCharacter[ASSIGNED_ALLY_COUNT];

        IItemDataProvider assignedEddie0 = GetCharacterDataProviderAtSlotSequence(party.eddie1SlotSequence);
        IItemDataProvider assignedEddie1 = GetCharacterDataProviderAtSlotSequence(party.eddie2SlotSequence);
        IItemDataProvider assignedEddie2 = GetCharacterDataProviderAtSlotSequence(party.eddie3SlotSequence);
        IItemDataProvider assignedAlly0 = GetCharacterDataProviderAtSlotSequence(party.ally1SlotSequence);
        IItemDataProvider assignedAlly1 = GetCharacterDataProviderAtSlotSequence(party.ally2SlotSequence);
        IItemDataProvider assignedAlly2 = GetCharacterDataProviderAtSlotSequence(party.ally3SlotSequence);
        // The trooper map is keyed by TrooperSlotIds, one key for each party position checked
        // below.
        Dictionary<long, BlackcombRemoteCharacter> teamTroopers = RemoteInventoryTools.GetTrooperTeamSlotDictionary();

        if (assignedEddie0 != null)
        {
            assignedEddies[0] = new EddieBattleCharacter()
            {
                isLocal = true,
                characterDefId = assignedEddie0.ItemDef_Id,
                level = assignedEddie0.Level,
                timePeriod = SimTimePeriods.Past,
                talismanDefInfos = GetAllTalismanDefIdsForCharacter(assignedEddie0),
                costumePartIds = GetAllCostumeDefIdsForCharacter(assignedEddie0),
            };
        }

        BlackcombRemoteCharacter rc0 = null;
        // Replaces any local eddie built above; isLocal false marks this entry as coming from a
        // trooper, and its id and level are converted from the trooper's character data.
        if (teamTroopers.TryGetValue(TrooperSlotIds.EDDIE1, out rc0))
        {
            assignedEddies[0] = new EddieBattleCharacter()
            {
                isLocal = false,
                characterDefId = Convert.ToInt64(rc0.characterData.ItemDef_Id),
                level = Convert.ToInt64(rc0.characterData.Level),
                timePeriod = SimTimePeriods.Past,
                talismanDefInfos = GetAllTalismanDefInfosForCharacter(rc0),
                costumePartIds = GetAllCostumeDefIdsForCharacter(rc0),
            };
        }

        if (assignedEddie1 != null)
        {
            assignedEddies[1] = new EddieBattleCharacter()
            {
                isLocal = true,
                characterDefId = assignedEddie1.ItemDef_Id,
                level = assignedEddie1.Level,
                timePeriod = SimTimePeriods.Present,
                talismanDefInfos = GetAllTalismanDefIdsForCharacter(assignedEddie1),
                costumePartIds = GetAllCostumeDefIdsForCharacter(assignedEddie1),
            };
        }

        BlackcombRemoteCharacter rc1 = null;
        // Same override for the second position, which keeps the Present time period.
        if (teamTroopers.TryGetValue(TrooperSlotIds.EDDIE2, out rc1))
        {
            assignedEddies[1] = new EddieBattleCharacter()
            {
                isLocal = false,
                characterDefId = Convert.ToInt64(rc1.characterData.ItemDef_Id),
                level = Convert.ToInt64(rc1.characterData.Level),
                timePeriod = SimTimePeriods.Present,
                talismanDefInfos = GetAllTalismanDefInfosForCharacter(rc1),
                costumePartIds = GetAllCostumeDefIdsForCharacter(rc1)
            };
        }

        if (assignedEddie2 != null)
        {
            assignedEddies[2] = new EddieBattleCharacter()
            {
                isLocal = true,
                characterDefId = assignedEddie2.ItemDef_Id,
                level = assignedEddie2.Level,
                timePeriod = SimTimePeriods.Future,
                talismanDefInfos = GetAllTalismanDefIdsForCharacter(assignedEddie2),
                costumePartIds = GetAllCostumeDefIdsForCharacter(assignedEddie2)
            };
        }

        BlackcombRemoteCharacter rc2 = null;
        // Same override for the third position, which keeps the Future time period.
        if (teamTroopers.TryGetValue(TrooperSlotIds.EDDIE3, out rc2))
        {
            assignedEddies[2] = new EddieBattleCharacter()
            {
                isLocal = false,
                characterDefId = Convert.ToInt64(rc2.characterData.ItemDef_Id),
                level = Convert.ToInt64(rc2.characterData.Level),
                timePeriod = SimTimePeriods.Future,
                talismanDefInfos = GetAllTalismanDefInfosForCharacter(rc2),
                costumePartIds = GetAllCostumeDefIdsForCharacter(rc2)
            };
        }

        // Allies are built like eddies but without time period or costume parts.
        if (assignedAlly0 != null)
        {
            assignedAllies[0] = new BattleCharacter()
            {
                isLocal = true,
                characterDefId = assignedAlly0.ItemDef_Id,
                level = assignedAlly0.Level,
                talismanDefInfos = GetAllTalismanDefIdsForCharacter(assignedAlly0),
            };
        }

        BlackcombRemoteCharacter rc3 = null;
        // A trooper in the first ally position replaces the local ally, with talismans taken from
        // the trooper's own list.
        if (teamTroopers.TryGetValue(TrooperSlotIds.ALLY1, out rc3))
        {
            assignedAllies[0] = new BattleCharacter()
            {
                isLocal = false,
                characterDefId = Convert.ToInt64(rc3.characterData.ItemDef_Id),
                level = Convert.ToInt64(rc3.characterData.Level),
                talismanDefInfos = GetAllTalismanDefInfosForCharacter(rc3)
            };
        }

        if (assignedAlly1 != null)
        {
            assignedAllies[1] = new BattleCharacter()
            {
                isLocal = true,
                characterDefId = assignedAlly1.ItemDef_Id,
                level = assignedAlly1.Level,
                talismanDefInfos = GetAllTalismanDefIdsForCharacter(assignedAlly1)
            };
        }

        BlackcombRemoteCharacter rc4 = null;
        if (teamTroopers.TryGetValue(TrooperSlotIds.ALLY2, out rc4))
        {
            assignedAllies[1] = new BattleCharacter()
            {
                isLocal = false,
                characterDefId = Convert.ToInt64(rc4.characterData.ItemDef_Id),
                level = Convert.ToInt64(rc4.characterData.Level),
                talismanDefInfos = GetAllTalismanDefInfosForCharacter(rc4)
            };
        }

        if (assignedAlly2 != null)
        {
            assignedAllies[2] = new BattleCharacter()
            {
                isLocal = true,
                characterDefId = assignedAlly2.ItemDef_Id,
                level = assignedAlly2.Level,
                talismanDefInfos = GetAllTalismanDefIdsForCharacter(assignedAlly2)
            };
        }

        BlackcombRemoteCharacter rc5 = null;
        if (teamTroopers.TryGetValue(TrooperSlotIds.ALLY3, out rc5))
        {
            assignedAllies[2] = new BattleCharacter()
            {
                isLocal = false,
                characterDefId = Convert.ToInt64(rc5.characterData.ItemDef_Id),
                level = Convert.ToInt64(rc5.characterData.Level),
                talismanDefInfos = GetAllTalismanDefInfosForCharacter(rc5)
            };
        }

        // The arrays are wrapped into the record before ability levels are applied, because
        // GetAbilityLevelsForPlayer writes into these same character objects.
        PlayerPartyRecord sim_player = new PlayerPartyRecord
        {
            assignedEddies = assignedEddies,
            assignedAllies = assignedAllies,
        };
        GetAbilityLevelsForPlayer(party, sim_player, teamTroopers);

        // The player level is read from the local player client in both PVP and non-PVP builds.
        sim_player.playerLevel = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level;

        return sim_player;
    }

    public static List<ItemInstanceDTO> GetAllInstancesByItemDef(long itemDefId)
    {
        List<ItemInstanceDTO> instances;
        // Returns the client's out list with no empty-list fallback, unlike most getters here.
        BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstancesFromItemDefId(itemDefId, out instances);
        return instances;
    }

    public static List<ItemInstanceDTO> GetItemInstancesBySlot(long slotId)
    {
        // A null client result becomes an empty list.
        List<ItemInstanceDTO> itemInstances = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstancesFromSlotNo(slotId);
        return itemInstances == null ? new List<ItemInstanceDTO>(0) : itemInstances;
    }

    public static bool ItemIsStackable(long itemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        // Reads the definition's stackable flag; the definition id must be one the client knows.
        ItemDefDTO itemDef = txClient.GetItemDef(itemDefId);

        return itemDef.isStackable;
    }

    public static bool IsLocked(long itemInstanceId)
    {
        // Lock state is read from the instance's meta map. An unknown instance id counts as not
        // locked.
        ItemInstanceDTO dto = GetItemInstanceById(itemInstanceId);
        if (dto != null)
        {
            BlackcombItemTxClient inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
            return inventoryClient.IsItemLocked(MetaHelper.GetMetaMap(dto.meta));
        }
        return false;
    }

    public static bool IsDefending(long itemInstanceId)
    {
        // Defending state is also read from the meta map, and an unknown instance id gives false.
        ItemInstanceDTO dto = GetItemInstanceById(itemInstanceId);
        if (dto != null)
        {
            return BlackcombOnlineManager.Instance.Client.InventoryClient.IsDefending(MetaHelper.GetMetaMap(dto.meta));
        }
        return false;
    }

    public static bool LockCharacter(long itemInstanceId, bool lockValue)
    {
        BlackcombItemTxClient inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
        // Passes the request straight to the inventory client and returns its result.
        return inventoryClient.LockCharacter(itemInstanceId, lockValue);
    }

    public static int GetGoldQuantity(bool isAPVP = false)
    {
        // APVP mode reads its own gold definition instead of the regular one.
        ItemInstanceDTO item = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(isAPVP
                                                                                                                         ? ItemDefId.APVP_LootCurrency_Gold
                                                                                                                         : ItemDefId.LootCurrency_Gold);
        // Returns -1 when no gold instance exists, so 0 means a held but empty stack.
        return item != null
                   ? item.quantity
                   : -1;
    }

    public static long GetStaminaQuantityWithGenerators(bool isAPVP = false)
    {
        // Chooses the APVP stamina and generator definitions or the regular pair; both paths share
        // one calculation.
        if (isAPVP)
        {
            return GetItemQuantityWithGenerators(ItemDefId.APVP_LootCurrency_Stamina, ItemDefId.APVP_Currency_StaminaGenenerater);
        }
        return GetItemQuantityWithGenerators(ItemDefId.LootCurrency_Stamina, ItemDefId.Currency_StaminaGenenerater);
    }

    /// <summary>
    /// Adds what the generator has produced but not yet collected to the held quantity, counting
    /// only generated entries of the same definition. For example, 40 held plus generated entries
    /// of 5 and 3 gives 48.
    /// </summary>
    public static long GetItemQuantityWithGenerators(long itemDefId, long generatorItemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        ItemInstanceDTO item = txClient.GetFirstItemInstanceFromItemDefId(itemDefId);
        ItemInstanceDTO gen = txClient.GetFirstItemInstanceFromItemDefId(generatorItemDefId);

        List<ItemInstanceDTO> generatedItems = txClient.GetResourcesGenerated(gen.id);
        long availableGeneratedQuantity = 0;
        foreach (ItemInstanceDTO item2 in generatedItems)
        {
            if (item2.itemDef_id == itemDefId)
                availableGeneratedQuantity += item2.quantity;
        }

        return item.quantity + availableGeneratedQuantity;
    }

    public static long GetStaminaMaxQuantityWithGenerators(bool isAPVP = false)
    {
        // APVP reads the cap from the generator's schedule through
        // GetItemMaxQuantityWithGenerators. The regular path reads the schedule definition for the
        // player's level and stamina.
        if (isAPVP)
        {
            return GetItemMaxQuantityWithGenerators(ItemDefId.APVP_LootCurrency_Stamina, ItemDefId.APVP_Currency_StaminaGenenerater);
        }
        else
        {
            BlackcombClient client = BlackcombOnlineManager.Instance.Client;
            BlackcombPlayerDTO player = client.PlayerClient.Player;
            int staminaVersion = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(VersionType.DataVersionConfiguration);

            // Narrows the cached schedule definitions to those for the player's current level and
            // the regular stamina definition; several data versions can remain.
            List<ItemTxScheduleDefDTO> availStaminaGrowthTable = BlackcombOnlineManager.Instance.Client.ItemTxClient.userItemTxScheduleDefCache.FindAll(
                (ItemTxScheduleDefDTO s) => { return s.level == player.level && s.itemDef_id == ItemDefId.LootCurrency_Stamina; });

            // Prefers the entry for the current data version and falls back to any entry at or
            // below the first data version.
            ItemTxScheduleDefDTO scheduleDef = availStaminaGrowthTable.Find((ItemTxScheduleDefDTO s) => { return s.version == staminaVersion; });
            if (scheduleDef == null)
                scheduleDef = availStaminaGrowthTable.Find((ItemTxScheduleDefDTO s) => { return s.version <= InventoryConstants.FirstDataVersion; });

            if (scheduleDef == null)
            {
                //something wrong here. this is ugly, have to use the simdata stamina table
                SimDataManager simData = client.MatchClient.SimDataManager;
                SimGrowthCurveDefinition staminaRegenRateInfo = simData.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData, (int)PlayerRankDataLookupDefinition.RankInfoTables.UCT2)[2] as SimGrowthCurveDefinition;
                // The growth curve is indexed by level minus one, so level 1 reads element 0.
                int stamina = staminaRegenRateInfo.Data[player.level - 1];
                return stamina;
            }

            return scheduleDef.storageMaxCapcity.Value;
        }
    }

    /// <summary>
    /// The result is -1 unless the generator has a schedule and a cap can be found. When the
    /// instance has no cap of its own, the definition's maxQuantity is used, unless it is negative
    /// or int.MaxValue. In that case the schedule's storage capacity is used if it is set and is
    /// neither -1 nor int.MaxValue. For example, a definition cap of 100 gives 100; an unlimited
    /// definition with storage 50 gives 50.
    /// </summary>
    public static long GetItemMaxQuantityWithGenerators(long itemDefId, long generatorItemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        ItemDefDTO itemDef = txClient.GetItemDef(itemDefId);

        ItemInstanceDTO gen = txClient.GetFirstItemInstanceFromItemDefId(generatorItemDefId);
        ItemInstanceDTO item = txClient.GetFirstItemInstanceFromItemDefId(itemDefId);

        ItemTxScheduleInstanceDTO scheduleInstanceDTO = txClient.GetItemTxScheduleFromItemInstance(gen.id);
        if (scheduleInstanceDTO == null)
            return -1;

        // Finds the schedule definition that matches the generator's schedule instance by id.
        ItemTxScheduleDefDTO scheduleDefDTO = txClient.userItemTxScheduleDefCache.Find((s) => { return s.id == scheduleInstanceDTO.itemTxScheduleDef_id; });

        long maxAvailable = -1;

        if (!item.maxQuantity.HasValue || item.maxQuantity < 0)
        {
            if (itemDef.maxQuantity < 0 || itemDef.maxQuantity == int.MaxValue)
            {
                if (scheduleDefDTO.storageMaxCapcity != null && scheduleDefDTO.storageMaxCapcity != -1 && scheduleDefDTO.storageMaxCapcity != int.MaxValue)
                    maxAvailable = scheduleDefDTO.storageMaxCapcity.Value;
            }
            else
            {
                maxAvailable = itemDef.maxQuantity;
            }
        }
        return maxAvailable;
    }

    public static int GetHighestLevelOfItemType(long itemDefTag)
    {
        List<ItemInstanceDTO> itemInstances = null;
        // Only the character and talisman tags are supported. Characters come from the character
        // slot only, so overflowed characters are not considered.
        switch (itemDefTag)
        {
            case TagId.CHARACTER:
                itemInstances = GetAllCharacters();
                break;
            case TagId.TALISMAN:
                itemInstances = GetAllTalisman();
                break;
            default:
                // Any other tag is logged as an error and returns -1.
                GARLETORDebug.LogError(string.Format("GetHighestLevelOfItemType: Not a valid itemDefTag \"{0}\"", itemDefTag));
                return -1;
        }
        // The comparer returns 1 when x has the lower level, which sorts in descending order so
        // the highest level comes first.
        itemInstances.Sort(delegate (ItemInstanceDTO x, ItemInstanceDTO y)
        {
            if (x == null && y == null) return 0;
            else if (x == null) return -1;
            else if (y == null) return 1;
            if (x.level < y.level)
            {
                return 1;
            }
            else if (x.level > y.level)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        });

        ItemInstanceDTO itemInstance = itemInstances.FirstOrDefault();
        return itemInstance.level;

    }

    /// <summary>
    /// Classifies a definition by its tags in a fixed order, so a definition with several tags gets
    /// the first type that matches: loot currency, then character or selectable character reward,
    /// echo, soul, rune, talisman, key, fragment. The modifier currency is matched by id only when
    /// none of those tags applies. Anything else gives NullItem.
    /// </summary>
    public static SimLootType ItemDefIdToSimLootType(long itemDefId)
    {
        ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;

        if (txClient.HasItemDefTagId(itemDefId, TagId.LOOT_CURRENCY))
        {
            // Both gold ids map to Gold, and APVP stamina maps to AsyncPVPTicket. Any other
            // loot-currency id throws ArgumentException instead of falling through to NullItem.
            switch (itemDefId)
            {
                case ItemDefId.LootCurrency_Gold: return SimLootType.Gold;
                case ItemDefId.LootCurrency_Stamina: return SimLootType.Stamina;
                case ItemDefId.LootCurrency_Premium: return SimLootType.Premium;
                case ItemDefId.LootCurrency_Social: return SimLootType.Social;
                case ItemDefId.APVP_LootCurrency_Gold: return SimLootType.Gold;
                case ItemDefId.APVP_LootCurrency_Stamina: return SimLootType.AsyncPVPTicket;
                default: throw new ArgumentException("Not a valid LootCurrency ItemDef Id");
            }
        }
        else if (txClient.HasItemDefTagId(itemDefId, TagId.CHARACTER) || txClient.HasItemDefTagId(itemDefId, TagId.CHARACTER_SELECTABLE_REWARD))
        {
            return SimLootType.Character;
        }
        else if (txClient.HasItemDefTagId(itemDefId, TagId.ECHO))
        {
            return SimLootType.Echo;
        }
        else if (txClient.HasItemDefTagId(itemDefId, TagId.SOUL))
        {
            return SimLootType.Soul;
        }
        else if (txClient.HasItemDefTagId(itemDefId, TagId.RUNE))
        {
            return SimLootType.Rune;
        }
        else if (txClient.HasItemDefTagId(itemDefId, TagId.TALISMAN))
        {
            return SimLootType.Talisman;
        }
        else if (txClient.HasItemDefTagId(itemDefId, BlackcombItemTxClient.ItemTagType.KEY))
        {
            return SimLootType.Key;          
        }
        else if (txClient.HasItemDefTagId(itemDefId, TagId.FRAGMENT))
        {
            return SimLootType.Fragment;
        }
        else if (itemDefId == ItemDefId.LootCurrency_Modifier)
        {
            return SimLootType.Modifier;
        }
        else
        {
            return SimLootType.NullItem;
        }
    }

    public static bool IsCharacterOverflowed
    {
        get
        {
            // Recomputed on every access from a fresh tag query filtered to the overflow slot.
            List<IItemDataProvider> itemInstances = GetOverflowItemDataProvidersByTag(TagId.CHARACTER);
            return itemInstances.Count > 0;
        }
    }

    public static bool IsSoulOverflowed
    {
        get
        {
            // Same check as IsCharacterOverflowed, but for soul-tagged items.
            List<IItemDataProvider> itemInstances = GetOverflowItemDataProvidersByTag(TagId.SOUL);
            return itemInstances.Count > 0;
        }
    }

    public static bool IsOverflowed
    {
        get
        {
            // Asks the inventory client for items in temp or overflow, so unlike the tag-based
            // properties it covers every item type.
            List<ItemInstanceDTO> overflowing = BlackcombOnlineManager.Instance.Client.InventoryClient.GetItemsInTempOrOverflow();
            if (overflowing != null && overflowing.Count > 0)
                return true;
            return false;
        }
    }


    public static bool SetRepCharacter(long itemInstanceId, bool isRep)
    {
        // When the instance's slot sequence already equals the player's rep sequence, the method
        // returns true without sending a request.
        long characterSeqId = GetSlotSequenceFromInstance(itemInstanceId);
        if (BlackcombOnlineManager.Instance.Client.PlayerClient.Player.repCharacterSequence == characterSeqId)
            return true;

        BlackcombItemTxClient inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
        return inventoryClient.SetRepCharacter(itemInstanceId, isRep);
    }

    public static bool IsRepCharacter(long itemInstanceId)
    {
        // Rep status is read from the instance's meta; an unknown id gives false.
        ItemInstanceDTO dto = GetItemInstanceById(itemInstanceId);
        if (dto != null)
        {
            BlackcombItemTxClient inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
            return inventoryClient.IsRepCharacter(MetaHelper.GetMetaMap(dto.meta));
        }
        return false;
    }

    public static ItemInstanceDTO GetRepCharacter()
    {
        BlackcombPlayerClient player = BlackcombOnlineManager.Instance.Client.PlayerClient;
        // Resolves the player's stored rep sequence through the character slot and returns null if
        // nothing is found there.
        return GetCharacterAtSlotSequence(player.Player.repCharacterSequence);
    }
    
    /// <summary>
    /// Flattens every changed item of every instance output into one view model list, in output
    /// order. Each entry is built from the definition looked up in the game data. Only the
    /// definition id of each change is used, so two changes to the same definition produce two
    /// separate entries.
    /// </summary>
    public static List<ItemViewModel> ConvertFromTxOutput(ItemTxResponse.TxOutputDTO rewards)
    {
        List<ItemViewModel> lootList = new List<ItemViewModel>();

        for (int i = 0; i < rewards.txInstanceOutputs.Length; i++)
        {
            var instanceOutput = rewards.txInstanceOutputs[i];
            for (int x = 0; x < instanceOutput.itemsChanged.Length; x++)
            {
                var itemInstance = instanceOutput.itemsChanged[x];
                var simItem = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)itemInstance.itemDef_id, 1);

                lootList.Add(new ItemViewModel(simItem, -1));
            }
        }

        return lootList;
    }
}
