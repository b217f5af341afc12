/*
 * Keeps a client-side draft of inventory changes between a Begin call and the matching End call.
 * Each operation checks the local caches held by itemTxClient, applies its effect there at once
 * and queues a command describing it; gacha openings queue a ticket instead.
 * BeginInventoryManagement or BeginGachaManagement snapshots the caches and player record. The
 * matching End call sends the queued commands or tickets in one post request, and on request
 * failure or an unmatched result code RepairItemTxCache writes the snapshot back. Fragment,
 * sacrifice, interval reward and stamina requests are sent at once and merge the server output in
 * their success handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using blackcomb.client.services.challenges;
using blackcomb.common.random;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.players;
using blackcomb.common.services.tutorial;
using blackcomb.common.versioning;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.itemtx;
using online.common.services.itemtx.client;
using online.common.services.photon;
using common.x.tinyjson;

namespace blackcomb.client.services.inventory
{
	public sealed partial class BlackcombItemTxClient : AbstractServiceClient
	{
		/// <summary>
		/// Upper bound passed with the warn limit below to
		/// itemTxClient.FindAllAvailableSequencesInSlot; both limits are only used by
		/// FindAllAvailableSequencesInSlot at the end of the class.
		/// </summary>
		const int ITEM_SLOT_SEQUENCE_MAX_LIMIT = 600;
		const int ITEM_SLOT_SEQUENCE_WARN_LIMIT = 550;

		/// <summary>
		/// True from a Begin call until the matching End call; it blocks a second Begin and is what
		/// ValidateBeginCalled checks.
		/// </summary>
		bool beginCalled;
		/// <summary>
		/// Commands queued since the last Begin, in the order their effects were applied locally;
		/// EndInventoryManagement serialises them in that order and clears them in both response
		/// handlers.
		/// </summary>
		List<ItemTxCommand> commands;
		/// <summary>
		/// Tickets recorded by OpenGacha; EndGachaManagement sends these rather than the command
		/// list.
		/// </summary>
		List<GachaTicketDTO> openedGachaTickets;
		ItemTxClient itemTxClient;
		BlackcombPlayerClient playerClient;
		BlackcombInGameNotificationsClient inGameNotificationsClient;
		ChallengesClient challengesClient;
		/// <summary>
		/// Snapshot taken by CloneItemTxCache at each Begin and written back into itemTxClient by
		/// RepairItemTxCache when a sent batch fails.
		/// </summary>
		List<ItemTxParamDelayedDTO> userItemTxParamDelayedCacheClone;
		List<ItemTxScheduleInstanceDTO> userItemTxScheduleInstanceCacheClone;
		Dictionary<long, ItemInstanceDTO> userItemInstanceCacheClone;
		BlackcombPlayerDTO blackcombPlayerClone;
		/// <summary>
		/// Lock-state meta value per item id taken at BeginInventoryManagement;
		/// EndInventoryManagement compares slot 1 items against it, and items with no entry here
		/// produce no lock command.
		/// </summary>
		IDictionary<long, string> _itemLockState = new Dictionary<long, string>();
		/// <summary>
		/// Representative character sequence taken at BeginInventoryManagement; a different value
		/// at End queues an ItemTxCommandSetRepChar.
		/// </summary>
		long _repCharacterSequence;
		/// <summary>
		/// Instances created locally by Credit. The End success handlers remove them from the cache
		/// before the server output is applied, and the list's Count seeds the Random that makes
		/// each new temporary id.
		/// </summary>
		List<ItemInstanceDTO> createdItemInstances;
		/// <summary>
		/// Response kept by a successful ClaimIntervalReward until IntervalRewardUpdateInventory
		/// applies its rewards.
		/// </summary>
		BlackcombIntervalRewardClaimResponse intervalRewardResp;

		/// <summary>
		/// Starts idle: no session open, empty queues and snapshots, and ActiveManagement set to
		/// None.
		/// </summary>
		public BlackcombItemTxClient(RequestFactory factory, ItemTxClient client, BlackcombPlayerClient playerClient, BlackcombInGameNotificationsClient inGameNotificationsClient, ChallengesClient challengesClient) : base(factory)
		{
			this.itemTxClient = client;
			this.playerClient = playerClient;
			this.inGameNotificationsClient = inGameNotificationsClient;
			this.challengesClient = challengesClient;
			this.beginCalled = false;
			this.commands = new List<ItemTxCommand>();
			this.openedGachaTickets = new List<GachaTicketDTO>();
			this.userItemTxScheduleInstanceCacheClone = new List<ItemTxScheduleInstanceDTO>();
			this.userItemInstanceCacheClone = new Dictionary<long, ItemInstanceDTO>();
			this.userItemTxParamDelayedCacheClone = new List<ItemTxParamDelayedDTO>();
			this.createdItemInstances = new List<ItemInstanceDTO>();
			ActiveManagement = Management.None;
		}

		public Action OnBeginInventoryManagement { get; set; }

		public Action OnEndInventoryManagement { get; set; }

		public Action OnCommandAdded { get; set; }

		public Action OnBeginGachaManagement { get; set; }

		public Action OnEndGachaManagement { get; set; }

		public Action OnGachaTicketAdded { get; set; }

		/// <summary>
		/// AwardPlayerXp invokes this only when the level rose, passing the new level first and the
		/// previous level second.
		/// </summary>
		public Action<long, long> OnPlayerLevelUp { get; set; } // (its (long) value is old player level.)

		/// <summary>
		/// Called with true before and with false after a batch of sells or gacha openings, so
		/// listeners can group the OnCommandAdded calls in between.
		/// </summary>
		public Action<bool> OnCommandBatch { get; set; }

		public SimDataManager SimDataManager { get; set; }

		public string Error { get; private set; }

		/// <summary>
		/// True only when an End call built a real post request; it stays false when End returned a
		/// mock response for an empty queue and is reset by each Begin.
		/// </summary>
		public bool DidSendRequestAfterEndManagement { get; private set; }

		/// <summary>
		/// Makes the given character the representative one, and only if it sits in slot 1;
		/// otherwise it returns false and changes nothing. The current representative is found in
		/// slot 1 by the player's repCharacterSequence before that value is overwritten, so both
		/// items can have their flag set to opposite values. Only the player record and cache
		/// change here; EndInventoryManagement turns the sequence change into a command.
		/// </summary>
		public bool SetRepCharacter(long characterInstanceId, bool isRep)
		{
			var repCharacterSequenceInitial = playerClient.Player.repCharacterSequence;
			var repCharacterItem = itemTxClient.GetItemInstanceFromSlotSequence(1,
				repCharacterSequenceInitial);
			var characterInstance = itemTxClient.GetItemInstanceByItemId(characterInstanceId);
			long characterSlotId = characterInstance.itemSlot_id.GetValueOrDefault();
			if (characterSlotId != 1)
			{
				return false;
			}

			playerClient.Player.repCharacterSequence = characterInstance.itemSlotSequence;

			CharacterHelper.SetRepCharacter(characterInstance, isRep);
			CharacterHelper.SetRepCharacter(repCharacterItem, !isRep);
			itemTxClient.userItemInstanceCache[characterInstance.id] = characterInstance;
			itemTxClient.userItemInstanceCache[repCharacterItem.id] = repCharacterItem;

			// Locks the new character when isRep is true and unlocks it otherwise; LockCharacter
			// repeats the slot 1 check.
			LockCharacter(characterInstance.id, isRep);
			return true;
		}

		/// <summary>
		/// True only when the value under a fixed meta key equals a fixed marker string;
		/// createIfNotExists false keeps a missing key from being added to the map.
		/// </summary>
		public bool IsRepCharacter(Dictionary<string, string> meta)
		{
			const string key = "123cd8a5-580d-4cd7-b898-ef5618ccc655";
			const string valueTrue = "865bd785-9996-47aa-8e78-aab1225ce8ed";
			return MetaHelper.ReadMetaValue(meta, key, createIfNotExists: false) == valueTrue;
		}

		void GetPrevRepCharacterSequence()
		{
			this._repCharacterSequence = playerClient.Player.repCharacterSequence;
		}

		/// <summary>
		/// Rebuilds the lock snapshot from every cached item, dropping entries left from an earlier
		/// session.
		/// </summary>
		void GetAllItemLockStateOnBegin()
		{
			_itemLockState.Clear();
			foreach (var kvp in itemTxClient.userItemInstanceCache)
			{
				_itemLockState[kvp.Key] = GetLockState(kvp.Value);
			}
		}

		/// <summary>
		/// Returns the raw meta value under the lock key, or an empty string for an item with no
		/// meta; EndInventoryManagement compares these strings exactly as returned.
		/// </summary>
		string GetLockState(ItemInstanceDTO item)
		{
			if (item.meta == null)
			{
				return "";
			}
			const string isLockedKey = "1ba48045-25ea-4755-ae95-d15c51cd9f19";

			return MetaHelper.ReadMetaValue(MetaHelper.GetMetaMap(item), isLockedKey, createIfNotExists: false);
		}

		public bool IsBeginCalled()
		{
			return beginCalled;
		}

		public int CommandsCount()
		{
			return commands.Count();
		}

		/// <summary>
		/// Throws rather than returning false, so an operation outside a session fails loudly
		/// instead of queuing a command that the next Begin would clear.
		/// </summary>
		void ValidateBeginCalled(string caller)
		{
			if (!beginCalled)
			{
				throw new InvalidOperationException(string.Format("[{0}] BeginInventoryManagement has to be called before other calls.", caller));
			}
		}

		/// <summary>
		/// Opens an inventory session. The queues are cleared and beginCalled set first; the lock
		/// states, representative sequence and caches are then snapshotted before any operation can
		/// change them, and only after that is the listener told.
		/// </summary>
		public void BeginInventoryManagement()
		{
			if (beginCalled)
			{
				throw new InvalidOperationException("BeginInventoryManagement has already been called. Please either call EndInventoryManagement() or InventoraManagementCancel().");
			}

			commands.Clear();
			openedGachaTickets.Clear();
			beginCalled = true;
			DidSendRequestAfterEndManagement = false;

			this.GetAllItemLockStateOnBegin();
			this.GetPrevRepCharacterSequence();
			CloneItemTxCache();

			ActiveManagement = Management.Inventory;
			if (OnBeginInventoryManagement != null)
			{
				OnBeginInventoryManagement();
			}
		}

		/// <summary>
		/// Opens a gacha session; unlike BeginInventoryManagement it takes no lock-state or
		/// representative snapshot, since only EndInventoryManagement compares those.
		/// </summary>
		public void BeginGachaManagement()
		{
			if (beginCalled)
			{
				throw new InvalidOperationException("BeginGachaManagement has already been called. Please either call EndGachaManagement() or GachaManagementCancel!");
			}

			commands.Clear();
			openedGachaTickets.Clear();
			beginCalled = true;
			DidSendRequestAfterEndManagement = false;
			CloneItemTxCache();

			ActiveManagement = Management.Gacha;
			if (OnBeginGachaManagement != null)
			{
				OnBeginGachaManagement();
			}
		}

		/// <summary>
		/// Copies only the player fields the operations here change (level, progress, experience,
		/// active quest, representative sequence and the six party sequences) plus a Clone of every
		/// cache entry, so later edits to the live DTOs leave the snapshot intact.
		/// createdItemInstances is emptied too, ending the tracking of placeholders from an earlier
		/// session.
		/// </summary>
		void CloneItemTxCache()
		{
			blackcombPlayerClone = new BlackcombPlayerDTO()
			{
				level = playerClient.Player.level,
				progress = playerClient.Player.progress,
				experience = playerClient.Player.experience,
				activeQuestId = playerClient.Player.activeQuestId,
				repCharacterSequence = playerClient.Player.repCharacterSequence
			};
			blackcombPlayerClone.partyDTO = new BlackcombPartyDTO()
			{
				ally1SlotSequence = playerClient.Player.partyDTO.ally1SlotSequence,
				ally2SlotSequence = playerClient.Player.partyDTO.ally2SlotSequence,
				ally3SlotSequence = playerClient.Player.partyDTO.ally3SlotSequence,
				eddie1SlotSequence = playerClient.Player.partyDTO.eddie1SlotSequence,
				eddie2SlotSequence = playerClient.Player.partyDTO.eddie2SlotSequence,
				eddie3SlotSequence = playerClient.Player.partyDTO.eddie3SlotSequence,
			};

			userItemTxScheduleInstanceCacheClone.Clear();
			userItemTxParamDelayedCacheClone.Clear();
			userItemInstanceCacheClone.Clear();
			createdItemInstances.Clear();

			foreach (var item in itemTxClient.userItemTxScheduleInstanceCache)
			{
				userItemTxScheduleInstanceCacheClone.Add(item.Clone());
			}

			foreach (var item in itemTxClient.userItemTxParamDelayedCache)
			{
				userItemTxParamDelayedCacheClone.Add(item.Clone());
			}

			foreach (var kvp in itemTxClient.userItemInstanceCache)
			{
				userItemInstanceCacheClone.Add(kvp.Key, kvp.Value.Clone());
			}
		}

		void AddCommand(ItemTxCommand command)
		{
			commands.Add(command);

			if (OnCommandAdded != null)
			{
				OnCommandAdded();
			}
		}

		/// <summary>
		/// Restores the live caches by wrapping the snapshot entries in new collections, then
		/// rebuilds itemTxClient's lookup tables so index-based queries match the restored data.
		/// The player record is restored only once a snapshot exists, that is after at least one
		/// Begin.
		/// </summary>
		void RepairItemTxCache()
		{
			itemTxClient.userItemInstanceCache = new Dictionary<long, ItemInstanceDTO>(userItemInstanceCacheClone);
			itemTxClient.userItemTxParamDelayedCache = new List<ItemTxParamDelayedDTO>(userItemTxParamDelayedCacheClone);
			itemTxClient.userItemTxScheduleInstanceCache = new List<ItemTxScheduleInstanceDTO>(userItemTxScheduleInstanceCacheClone);
			itemTxClient.BuildLookupTables();

			if (blackcombPlayerClone != null)
			{
				playerClient.Update(blackcombPlayerClone);
			}
		}

		/// <summary>
		/// Takes the growth curve for the character's star level from the CharacterRankData
		/// tunables at data version 1, and the level cap for that tier, then hands both to
		/// PowerUpItem together with the ability deltas.
		/// </summary>
		public bool PowerUpCharacter(long characterInstanceId, long starLevel, ItemTxCommandPowerUp.ItemReference[] materials, Dictionary<SimAbilityIndex, int> deltas, IDataVersionProvider dataVersionProvider)
		{
			var starLevelTunableDefs = SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterRankData, dataVersion: 1);
			var starLevelDef = starLevelTunableDefs[(int)starLevel] as SimGrowthCurveDefinition;

			var maxLevel = GlobalVars.GetMaxLevelForItemTier(SimDataTypes.Characters, (int)starLevel);

			return PowerUpItem(characterInstanceId, starLevel, starLevelDef, maxLevel, materials, deltas, dataVersionProvider);
		}

		/// <summary>
		/// Same path as PowerUpCharacter with the talisman tables and null deltas; PowerUpItem
		/// still runs the ability step if the item carries character tag 1 or 2.
		/// </summary>
		public bool PowerUpTalisman(long talismanInstanceId, long starLevel, ItemTxCommandPowerUp.ItemReference[] materials, IDataVersionProvider dataVersionProvider)
		{
			var starLevelTunableDefs = SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.TalismanRankData, dataVersion: 1);
			var starLevelDef = starLevelTunableDefs[(int)starLevel] as SimGrowthCurveDefinition;

			var maxLevel = GlobalVars.GetMaxLevelForItemTier(SimDataTypes.Talisman, (int)starLevel);

			return PowerUpItem(talismanInstanceId, starLevel, starLevelDef, maxLevel, materials, null, dataVersionProvider);
		}

		/// <summary>
		/// Powers up one item locally and queues an ItemTxCommandPowerUp. It reads stored
		/// experience and a roll sequence from the item's meta and seeds a HashExRandomProvider
		/// with the instance id and that roll sequence to get gold cost, item experience and player
		/// experience. It then checks and debits gold and materials, moves the item along its
		/// growth curve and, for characters, rolls ability changes. The command carries the roll
		/// sequence from before the increment, so the seed pair can be rebuilt from it.
		/// </summary>
		bool PowerUpItem(long itemInstanceId, long tierLevel, SimGrowthCurveDefinition growthCurve, long maxLevel, ItemTxCommandPowerUp.ItemReference[] materials, Dictionary<SimAbilityIndex, int> deltas, IDataVersionProvider dataVersionProvider)
		{
			ValidateBeginCalled("PowerUpItem");

			var item = itemTxClient.GetItemInstanceByItemId(itemInstanceId);
			var meta = MetaHelper.GetMetaMap(item);

			var preLevel = item.level;
			var preExp = 0;
			long postLevel = 0;
			int postExp = 0;

			// Parsed into preExp, the experience fed to CalculateLevelChange; postExp later
			// replaces it under the same key.
			var prevRolledAbilities = MetaHelper.ReadMetaValue(meta, "8156c3bc-6dce-4e6b-9565-4baadfa7a4c4", "0");
			preExp = int.Parse(prevRolledAbilities);

			// int.Parse throws when the stored roll sequence is not numeric, before anything has
			// been changed.
			int rollSequence = int.Parse(MetaHelper.ReadMetaValue(meta, "01f48a8b-26a8-4ab5-8fe8-9f11deb408ed"));
			var itemPowerUpRnd = new HashExRandomProvider(itemInstanceId, rollSequence);

			// Get the SimItemDefinitionInstance
			var upgradeDef = SimDataManager.GetSimItemUpgradeableDefinition((int)item.itemDef_id, 1);

			// Figure out how much gold this operation will cost and how much exp will be gained
			long goldCost, experienceGained, playerXpGained;
			BlackcombInventoryLootHelpers.CalculatePowerUpGoldCostAndXPGain(materials, SimDataManager, itemPowerUpRnd, out goldCost, out experienceGained, out playerXpGained, upgradeDef.Affinity, dataVersionProvider);

			// update roll seqs
			meta["01f48a8b-26a8-4ab5-8fe8-9f11deb408ed"] = (rollSequence + 1).ToString();

			// verify there are enough materials and money
			var goldInstance = itemTxClient.GetFirstItemInstanceFromItemDefId(3002);
			// Checks the single first instance of def 3002 against the cost; a zero cost always
			// passes.
			if (!ValidateQuantity(goldInstance, goldCost))
			{
				return false;
			}

			// Totals the quantities of materials whose reference id is listed in
			// AbilitiesPowerUpEchoIndex; for characters the total goes to the ability helper.
			// Example: two listed materials with quantities 2 and 3 give echoQuantity 5.
			long echoQuantity = 0;
			for (int i = 0; i < materials.Length; ++i)
			{
				// Each material is checked by def id across all its instances before anything is
				// debited, so a shortage found in this loop leaves gold and materials untouched.
				if (!ValidateQuantity(materials[i].ReferenceID, materials[i].Quantity))
				{
					return false;
				}

				if (SimDataManager.AbilitiesPowerUpEchoIndex.Contains((int)materials[i].ReferenceID))
				{
					echoQuantity += materials[i].Quantity;
				}
			}

			// consume materials
			if (!Debit(goldInstance, goldCost))
			{
				return false;
			}

			// ConsumeItems debits each material from the instance named by its ItemInstanceId, not
			// by def id.
			if (!ConsumeItems(materials))
			{
				return false;
			}

			// If we are powering up the actual item then handle the change of levels.
			UpgradeableRankDataIndexes.CalculateLevelChange(growthCurve.Data, maxLevel, tierLevel, preLevel, preExp, (int)experienceGained, out postLevel, out postExp);
			// Only the meta changes here; postLevel reaches item.level after the meta is
			// serialised below.
			meta["8156c3bc-6dce-4e6b-9565-4baadfa7a4c4"] = postExp.ToString();

			// Apply deltas + echoes
			bool isCharacter = itemTxClient.HasItemDefTagId(item.itemDef_id, 1) || itemTxClient.HasItemDefTagId(item.itemDef_id, 2);
			// Tag ids 1 or 2 mark a character, the same test SellCharacter and GetDataTypeFromId
			// use.
			if (isCharacter)
			{
				SimTunableObject characterDef = null;
				// TryGetValue leaves characterDef null when the def id is missing from the
				// Characters tunables, and the helper receives that value after the cast.
				SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters, 1).TryGetValue((int)item.itemDef_id, out characterDef);
				var helper = new CharacterAbilityHelper(characterDef as SimCharacterDefinition, meta, playerClient.Player.pastAbilitiesUnlocked, playerClient.Player.futureAbilitiesUnlocked);

				helper.PowerUp(
					new HashExRandomProvider(itemInstanceId, rollSequence), 
					echoQuantity, 
					meta, 
					deltas
				);
			}

			// update equipped item
			item.meta = JSON.Dump(meta, EncodeOptions.NoTypeHints);
			item.level = (int) postLevel;
			// Player experience is awarded after the item changes; AwardPlayerXp does nothing for
			// zero or negative values.
			AwardPlayerXp(playerXpGained);

			// update in-memory data
			UpdateItemInMemory(item);
			// Rebuilt after the cache write so later operations in the same session see the new
			// level and the reduced material quantities.
			itemTxClient.BuildLookupTables();

			var cmd = new ItemTxCommandPowerUp()
			{
				InstanceId = itemInstanceId,
				RollSequence = rollSequence,
				ItemDefId = item.itemDef_id
			};
			// The material references are sent as given, matching what ConsumeItems debited.
			cmd.Items = materials;
			AddCommand(cmd);

			return true;
		}

		/// <summary>
		/// Picks the schedule def for an item def at a given level. Among cached defs with that
		/// level and def id it prefers the one whose version equals the provider's version for
		/// dataVersionKey, falls back to the first with version 1 or lower, and returns null when
		/// neither exists.
		/// </summary>
		ItemTxScheduleDefDTO GetScheduleDefDTO(IDataVersionProvider dataVersionProvider, int level, string dataVersionKey, long itemDefId)
		{
			// Find the def with the matching item level
			var version = dataVersionProvider.GetVersionForData(dataVersionKey);
			var itemTxScheduleDef = itemTxClient.userItemTxScheduleDefCache.FindAll(
				i =>
				i.level == level &&
				i.itemDef_id == itemDefId);
			var latestVersion = itemTxScheduleDef.Find(i => i.version == version);
			if (latestVersion == null)
				latestVersion = itemTxScheduleDef.Find(i => i.version <= 1);

			return latestVersion;
		}

		/// <summary>
		/// Recomputes the player's level and experience after xpAwarded is added, using the
		/// PlayerRankData curve at the data version taken from the player's own version map and
		/// capped at GlobalVars.MaxLevel. The curve is handed back through xpRanges so
		/// UpdatePlayerMetaProgress can reuse it without another lookup.
		/// </summary>
		void UpdatePlayerLevelAndXP(int xpAwarded, out SimGrowthCurveDefinition xpRanges)
		{
			var player = playerClient.Player;

			IDataVersionProvider versions = new BlackDataVersionProvider(player.versions);
			int playerRankDataVersion = versions.GetVersionForData("24ad322f-f9ff-46a8-acd4-0b16b783bcad");
			var xpRangesBase = SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData, playerRankDataVersion)[0];
			xpRanges = xpRangesBase as SimGrowthCurveDefinition;

			long levelGained;
			int xpGained;
			PlayerRankDataIndexes.CalculateLevelChange(
				xpRanges.Data, 
				player.level, 
				GlobalVars.MaxLevel, 
				player.experience, 
				xpAwarded,
				out levelGained,
				out xpGained
			);

			// On a level-up, the schedule and level of the first def 3001 instance follow the new
			// level, and the first def 3000 instance is raised to the new level's
			// storageMaxCapcity when below it. Example: quantity 20 with capacity 50 becomes 50,
			// while quantity 70 stays 70.
			if (levelGained > player.level)
			{
				var levelItem = itemTxClient.GetFirstItemInstanceFromItemDefId(3001);
				var storageItem = itemTxClient.GetFirstItemInstanceFromItemDefId(3000);
				var lvlxpItemDef = GetScheduleDefDTO(versions, (int)levelGained, "fabf99cf-1194-440e-b817-a40109229510", 3001);
				var itemTxSchedule = itemTxClient.GetItemTxScheduleFromItemInstance(levelItem.id);

				itemTxSchedule.itemTxScheduleDef_id = lvlxpItemDef.id;
				levelItem.level = (int)levelGained;

				if (storageItem.quantity < lvlxpItemDef.storageMaxCapcity.Value)
				{
					storageItem.quantity = lvlxpItemDef.storageMaxCapcity.Value;
				}
			}

			// Written even without a level-up, since experience always changes.
			player.level = levelGained;
			player.experience = xpGained;
		}

		/// <summary>
		/// Stores the player's progress through the current level as a string in the player's meta,
		/// reading floor and ceiling for the current level from the same curve
		/// UpdatePlayerLevelAndXP used.
		/// </summary>
		void UpdatePlayerMetaProgress(SimGrowthCurveDefinition xpRanges)
		{
			var player = playerClient.Player;

			int floor = player.experience;
			int level = (int) player.level;
			int ceiling = player.experience;
			PlayerRankDataIndexes.GetProgressToNextLevel(xpRanges.Data, (int) player.level, out floor, out level, out ceiling);
			var playerMeta = MetaHelper.GetMetaMap(playerClient.Player.meta);
			// Fraction of the current level's span already earned. Example: floor 100, ceiling 300
			// and experience 150 give (150 - 100) / 200 = 0.25.
			playerMeta["147b2943-929c-464d-8f04-3ba7616cc14d"] = ((player.experience - floor)/(float) (ceiling - floor)).ToString();
			player.meta = JSON.Dump(playerMeta, EncodeOptions.NoTypeHints);
		}

		/// <summary>
		/// Applies player experience in two steps, level and experience first and meta progress
		/// second, then reports a level-up through OnPlayerLevelUp.
		/// </summary>
		void AwardPlayerXp(long value)
		{
			if (value > 0)
			{
				var player = playerClient.Player;
				long prevPlayerLevel = player.level;

				SimGrowthCurveDefinition xpRanges;
				UpdatePlayerLevelAndXP((int)value, out xpRanges);
				UpdatePlayerMetaProgress(xpRanges);

				// Compares with the level read before the update, so a gain of several levels
				// fires the callback once.
				if (player.level > prevPlayerLevel)
				{
					OnPlayerLevelUp(player.level, prevPlayerLevel);
				}
			}
		}

		#region Items

		/// <summary>
		/// The target slot comes from the costume's def id through CostumeSlotHelper, so the caller
		/// only names the two instances.
		/// </summary>
		public bool EquipCostume(long characterInstanceId, long costumeInstanceId)
		{
			ValidateBeginCalled("EquipCostume");

			var itemInst = itemTxClient.GetItemInstanceByItemId(costumeInstanceId);
			long targetSlotId = CostumeSlotHelper.GetSlotIdForCostume(SimDataManager, itemInst.itemDef_id);

			return EquipItem(characterInstanceId, costumeInstanceId, targetSlotId);
		}

		public bool UnequipCostume(long costumeInstanceId)
		{
			ValidateBeginCalled("UnequipCostume");

			// Moves the costume to the next free sequence in slot 1000; false when that slot has
			// no free sequence.
			return UnequipItem(costumeInstanceId, 1000);
		}

		public bool EquipTalisman(long characterInstanceId, long talismanInstanceId, long talismanSlotId)
		{
			ValidateBeginCalled("EquipTalisman");

			// talismanSlotId is passed through unchecked; IsEquippedTalisman below treats slots
			// 101 to 106 as equipped talisman slots.
			return EquipItem(characterInstanceId, talismanInstanceId, talismanSlotId);
		}

		public bool UnequipTalisman(long talismanInstanceId)
		{
			ValidateBeginCalled("UnequipTalisman");

			// Moves the talisman to the next free sequence in slot 1003.
			return UnequipItem(talismanInstanceId, 1003);
		}

		/// <summary>
		/// Runs three moves in order: the equipped talisman goes to slot 2002 to free its place,
		/// the new one is equipped, and the old one moves on from 2002 to slot 1003. Each step runs
		/// even when an earlier one failed, and the result is true only if all three succeeded.
		/// </summary>
		public bool SwapTalismans(long characterInstanceId, long equippedInstanceId, long toEquipInstanceId, long talismanSlotId)
		{
			ValidateBeginCalled("SwapTalisman");

			bool removedReg = this.UnequipItem(equippedInstanceId, 2002);
			bool equippedNew = this.EquipTalisman(characterInstanceId, toEquipInstanceId, talismanSlotId);
			bool movedTempIfFound = this.UnequipItem(equippedInstanceId, 1003);

			return removedReg && equippedNew && movedTempIfFound;
		}

		/// <summary>
		/// Moves the item into the given slot at the character's own sequence, which is how an
		/// equipped item is tied to its character. Nothing is queued when MoveToSlot refuses.
		/// ProcessOverflow then handles whatever sits in slots 2000 or 2002, queueing its moves and
		/// merges after this one.
		/// </summary>
		bool EquipItem(long characterInstanceId, long itemInstanceId, long itemSlotId)
		{
			var character = itemTxClient.GetItemInstanceByItemId(characterInstanceId);
			var item = itemTxClient.GetItemInstanceByItemId(itemInstanceId);

			var success = itemTxClient.MoveToSlot(item.id, itemSlotId, character.itemSlotSequence, false);
			if (!success)
			{
				return false;
			}

			itemTxClient.BuildLookupTables();

			// add a command to the list
			var cmd = new ItemTxCommandMoveItemToSlotAndSequence
			{
				ItemInstanceId = itemInstanceId,
				SlotId = itemSlotId,
				SlotSequence = character.itemSlotSequence
			};
			AddCommand(cmd);

			ProcessOverflow();
			return true;
		}

		/// <summary>
		/// Moves the item to the first free sequence in slotId; a sequence of -1 means the slot is
		/// full, and the method returns false with nothing moved or queued.
		/// </summary>
		bool UnequipItem(long itemInstanceId, long slotId)
		{
			var item = itemTxClient.GetItemInstanceByItemId(itemInstanceId);
			var itemSequenceId = itemTxClient.FindNextAvailableSequenceInSlot(item.itemDef_id, slotId, true);
			if (itemSequenceId == -1)
			{
				return false;
			}

			var success = itemTxClient.MoveToSlot(itemInstanceId, slotId, itemSequenceId, true);
			if (!success)
			{
				return false;
			}

			itemTxClient.BuildLookupTables();

			// add a command to the list
			var cmd = new ItemTxCommandMoveItemToSlotAndSequence
			{
				ItemInstanceId = itemInstanceId,
				SlotId = slotId,
				SlotSequence = itemSequenceId
			};
			AddCommand(cmd);
			return true;
		}

		bool IsEquippedTalisman(ItemInstanceDTO item)
		{
			// Only slot ids 101 to 106 count; a null slot id becomes 0 and so never matches.
			return item.itemSlot_id.GetValueOrDefault() == 101 || 
				item.itemSlot_id.GetValueOrDefault() == 102 || 
				item.itemSlot_id.GetValueOrDefault() == 103 ||
				item.itemSlot_id.GetValueOrDefault() == 104 || 
				item.itemSlot_id.GetValueOrDefault() == 105 || 
                item.itemSlot_id.GetValueOrDefault() == 106;
		}

		/// <summary>
		/// Sells each character in the map through SellCharacter; the map's quantities are ignored
		/// because a character is always sold singly.
		/// </summary>
		public bool SellCharactersBatch(Dictionary<ItemInstanceDTO, long> itemsMap, IDataVersionProvider dataVersionProvider)
		{
			return SellGenericItemsBatch(itemsMap,
				(long id, long quantity) =>
					this.SellCharacter(id, dataVersionProvider));
		}

		/// <summary>
		/// Sells one character, which must carry tag 1 or 2. The slot and sequence are read before
		/// SellItem, since the sale may remove the instance from the cache. When the character was
		/// not in slot 2002, every equipped talisman sharing its sequence is unequipped to slot
		/// 1003, queueing a move command each.
		/// </summary>
		public bool SellCharacter(long itemInstanceId, IDataVersionProvider dataVersionProvider)
		{
			var item = itemTxClient.GetItemInstanceByItemId(itemInstanceId);
			if (!itemTxClient.HasItemDefTagId(item.itemDef_id, 1)
				&& !itemTxClient.HasItemDefTagId(item.itemDef_id, 2))
			{
				return false;
			}

			var sequenceId = item.itemSlotSequence;
			var slotId = item.itemSlot_id;
			if (SellItem(item.id, 1, dataVersionProvider))
			{
				if (slotId != 2002)
				{
					var itemTxItemsWithSequence = new List<ItemInstanceDTO>(
						itemTxClient.userItemInstanceCache.Values.Where(
							i => i.itemSlotSequence == sequenceId && this.IsEquippedTalisman(i)));
					foreach (var instance in itemTxItemsWithSequence)
					{
						this.UnequipTalisman(instance.id);
					}
				}
				return true;
			}
			else
			{
				return false;
			}

		}
		
		/// <summary>
		/// Runs the callback for each map entry in enumeration order and stops at the first
		/// failure. Sells that succeeded before the failure stay applied and queued. An empty map
		/// returns true without calling the callback.
		/// </summary>
		public bool SellGenericItemsBatch(Dictionary<ItemInstanceDTO, long> itemsMap, Func<long, long, bool> sellItemCallback)
		{
			var success = true;

			if (this.OnCommandBatch != null)
			{
				OnCommandBatch(true);
			}
			
			foreach (var item in itemsMap)
			{
				success = sellItemCallback(item.Key.id, item.Value);

				if (!success)
				{
					break;
				}
			}

			if (this.OnCommandBatch != null)
			{
				OnCommandBatch(false);
			}

			return success;
		}

		public bool SellItemsBatch(Dictionary<ItemInstanceDTO, long> itemsMap, IDataVersionProvider dataVersionProvider)
		{
			return SellGenericItemsBatch(itemsMap,
				(long id, long quantity) =>
					this.SellItem(id, quantity, dataVersionProvider));
		}
		
		/// <summary>
		/// Sells quantity units of one instance and queues an ItemTxCommandSellItem. The loot for
		/// the sale is rolled with a provider seeded by the instance id and the sell roll sequence
		/// from meta; only after a successful roll and debit are the roll sequence advanced, the
		/// meta rewritten and the loot credited.
		/// </summary>
		public bool SellItem(long itemInstanceId, long quantity, IDataVersionProvider dataVersionProvider)
		{
			var item = itemTxClient.GetItemInstanceByItemId(itemInstanceId);
			var meta = MetaHelper.GetMetaMap(item);

			var rollSeq = int.Parse(MetaHelper.ReadMetaValue(meta, "57da9dac-e932-4c88-ac11-1dc0b2b37086"));
			var loot = BlackcombInventoryLootHelpers.DoLootForSellItem(SimDataManager, (int)item.itemDef_id, item.level, new HashExRandomProvider(itemInstanceId, rollSeq), (int)quantity, dataVersionProvider);
			// The roll happens before the debit, so a failed roll leaves the item untouched.
			if (loot.Result != LootTableEvaluationResult.Success)
			{
				return false;
			}

			var result = Debit(item, quantity);
			if (!result)
			{
				return false;
			}

			// The command below keeps rollSeq, the value used for this roll, while the meta holds
			// the next one.
			meta["57da9dac-e932-4c88-ac11-1dc0b2b37086"] = (rollSeq + 1).ToString();
			item.meta = JSON.Dump(meta, EncodeOptions.NoTypeHints);

			// handle loot rewards
			UpdateItemInMemory(item);
			// Loot is credited after the sold item's cache update, so a destroyed instance is
			// already gone when new instances are added.
			AwardItemsFromLoot(loot);			
			itemTxClient.BuildLookupTables();

			// add a command to the list
			var cmd = new ItemTxCommandSellItem
            {
				ItemInstanceId = itemInstanceId,
				ItemDefId = item.itemDef_id,
				Quantity = quantity,
				Level = item.level,
				RollSequence = rollSeq
			};
			AddCommand(cmd);

			return true;
		}

		/// <summary>
		/// Evolves an item in place into the def named by its EvolutionProgression and queues an
		/// ItemTxCommandEvolveItem. The item's stored experience must reach the rank data entry for
		/// its current level. Gold and every ingredient are checked before anything is debited, and
		/// the consumed instances are written back with the evolved item in one pass.
		/// </summary>
		public bool EvolveItem(long itemInstanceId, out ItemInstanceDTO evolvedInstanceDTO)
		{
			evolvedInstanceDTO = null;

			var itemToEvolve = itemTxClient.GetItemInstanceByItemId(itemInstanceId);
			var evolutionDefInstance = SimDataManager.GetSimItemUpgradeableDefinition((int)itemToEvolve.itemDef_id, 1);
			// Rank data is indexed from level 1. Example: level 3 reads Data[2], and when the
			// array has length 2 that index is out of range and the method throws.
			var evoFromLevel = itemToEvolve.level - 1;
			if (evoFromLevel >= evolutionDefInstance.RankDefinition.Data.Length)
			{
				throw new Exception("Max evo level for current itemDef has been reached.");
			}

			var meta = MetaHelper.GetMetaMap(itemToEvolve.meta);

			// Make sure the item requirement matches the power up level
			int reqLevel = evolutionDefInstance.RankDefinition.Data[evoFromLevel];
			// Compared with the requirement as stored experience; int.Parse throws when the value
			// is not numeric.
			int currentLevel = int.Parse(MetaHelper.ReadMetaValue(meta, "8156c3bc-6dce-4e6b-9565-4baadfa7a4c4"));
			if (currentLevel < reqLevel)
			{
				return false;
			}

			var evolvedItemDef = evolutionDefInstance.EvolutionProgression;

			var preEvolvedItemDefId = itemToEvolve.itemDef_id;
			
			// verify there is enough gold
			var goldInstance = itemTxClient.GetFirstItemInstanceFromItemDefId(3002);
			var evolutionGoldCost = BlackcombInventoryLootHelpers.CalculateItemEvolutionGoldCost(evolutionDefInstance);
			// Only the first instance of def 3002 is checked against the cost.
			if (!ValidateQuantity(goldInstance, evolutionGoldCost))
			{
				return false;
			}

			// validate we have sufficient materials
			foreach (var item in evolutionDefInstance.EvolutionRecipe.Ingredients)
			{
				// Each ingredient is checked across all instances of its def, so a shortage is
				// found before gold is debited.
				if (!ValidateQuantity(item.Key.id, item.Value))
				{
					return false;
				}
			}

			var itemsConsumed = new List<ItemInstanceDTO>();

			// consume the gold
			if (!Debit(goldInstance, evolutionGoldCost))
			{
				return false;
			}

			// consume evolution materials
			foreach (var item in evolutionDefInstance.EvolutionRecipe.Ingredients)
			{
				List<ItemInstanceDTO> debitItemInstanceDTOs;
				// Debit by def id returns the instances it touched, including those emptied and
				// flagged destroyed, so they can be written back below.
				var res = Debit(item.Key.id, item.Value, out debitItemInstanceDTOs);
				if (!res)
				{
					return false;
				}

				foreach (var consumedItem in debitItemInstanceDTOs)
				{
					if (consumedItem != null)
					{
						itemsConsumed.Add(consumedItem);
					}
				}
			}

			// Player experience from the recipe is awarded before the item's meta and def change;
			// a zero value awards nothing.
			AwardPlayerXp(evolutionDefInstance.EvolutionRecipe.playerXp);

			// update equipped item
			meta["f210024c-1235-49b0-9f97-c875cbe6cd8c"] = "6bc27d9f-ff9c-4edd-a685-4c0df0814ade";
			meta["8156c3bc-6dce-4e6b-9565-4baadfa7a4c4"] = "0";
			itemToEvolve.meta = JSON.Dump(meta, EncodeOptions.NoTypeHints);
			// The instance keeps its id but takes the evolved def id and restarts at level 1 with
			// stored experience "0"; the command sends the def id from before, captured above.
			itemToEvolve.itemDef_id = evolvedItemDef.id;
			itemToEvolve.level = 1;

			evolvedInstanceDTO = itemToEvolve;
			// The evolved item goes through UpdateItemsInMemory with the consumed instances, so
			// destroyed materials are removed and the evolved one is written back in the same
			// pass.
			itemsConsumed.Add(itemToEvolve);
			UpdateItemsInMemory(itemsConsumed);
			itemTxClient.BuildLookupTables();

			// add a command to the list
			var cmd = new ItemTxCommandEvolveItem
			{
				ItemInstanceId = itemInstanceId,
				ItemDefId = preEvolvedItemDefId,
				ItemSlotSequence = itemToEvolve.itemSlotSequence
			};
			AddCommand(cmd);
			return true;
		}

		/// <summary>
		/// Debits each reference from its own instance and stops at the first instance that falls
		/// short; earlier debits in the array stay applied. A null or empty array succeeds at once.
		/// </summary>
		public bool ConsumeItems(ItemTxCommandPowerUp.ItemReference[] items)
		{
			if (items == null || items.Length == 0)
			{
				return true;
			}

			for (int i = 0; i < items.Length; i++)
			{
				var materialInstance = itemTxClient.GetItemInstanceByItemId(items[i].ItemInstanceId);
				var res = Debit(materialInstance, items[i].Quantity);
				if (!res)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Sets the lock flag only on characters in slot 1 and writes the instance back to the
		/// cache. No command is queued here; EndInventoryManagement detects the change against the
		/// lock snapshot.
		/// </summary>
		public bool LockCharacter(long characterInstanceId, bool isLocked)
		{
			var characterInstance = itemTxClient.GetItemInstanceByItemId(characterInstanceId);
			long characterSlotId = characterInstance.itemSlot_id.GetValueOrDefault();
			if (characterSlotId != 1) // Should be in team
			{
				return false;
			}
			
			CharacterHelper.LockCharacter(characterInstance, isLocked);
			itemTxClient.userItemInstanceCache[characterInstance.id] = characterInstance;
			return true;
		}

		/// <summary>
		/// Buys the next expansion step for a slot. The payment is debited by def id, the slot's
		/// expansion item takes the step's limitExpansion as its level, and the command records the
		/// limit from before the change. ProcessOverflow runs afterwards so items waiting in slots
		/// 2000 or 2002 can use the new room.
		/// </summary>
		public bool ExpandSlot(long slotId, long payItemDefId)
		{
			//change limitExpansion for slotExpansion item
			//remove item(payItemDefId) from material
			var slotExpansionDefDto = GetNextSlotExpansionDef(slotId);
			var slotExpansionSlotDto = itemTxClient.userItemSlotCache[slotId];
			var itemInstanceDto = itemTxClient.GetSlotExpansionItem(slotId);
			var prevExpansionLimit = GetAddedSlotExpansionLimit(slotId);
			List<ItemInstanceDTO> itemInstanceDTOList = null;
			long itemCost = 0;

			// The pay item must match item1 or item2 of the next step. With no match itemCost
			// stays 0, and Debit returns true at once for a zero quantity.
			if (payItemDefId == slotExpansionDefDto.item1)
			{
				itemCost = slotExpansionDefDto.cost1;
			}
			else if (payItemDefId == slotExpansionDefDto.item2)
			{
				itemCost = slotExpansionDefDto.cost2;
			}
			else
			{
				GARLETORDebug.LogError("ItemDef id not found : " + payItemDefId);
			}

			if (Debit(payItemDefId, itemCost, out itemInstanceDTOList) == false)
			{
				GARLETORDebug.LogError("Debit for slot expansion is failed");
				return false;
			}

			// The expansion item's level holds the added limit that GetAddedSlotExpansionLimit
			// reads; prevExpansionLimit was captured before this write.
			itemInstanceDto.level = slotExpansionDefDto.limitExpansion;

			foreach (var item in itemInstanceDTOList)
			{
				UpdateItemInMemory(item);
			}
			itemTxClient.BuildLookupTables();

			var cmd = new ItemTxCommandExpandSlot
			{
				SlotId = slotId,
				PayItemDefId = payItemDefId,
				CurrentExpansionLimit = prevExpansionLimit,
				ExpansionItemInstanceId = itemInstanceDto.id
			};
			AddCommand(cmd);

			ProcessOverflow();
			return true;
		}

		/// <summary>
		/// Opens the same gacha item up to quantity times, appending each loot output to the
		/// caller's list, and stops at the first failed opening. Outputs from openings before the
		/// failure stay in the list and their effects stay applied.
		/// </summary>
		public bool OpenGacha(ItemInstanceDTO item, string lootTableName, int quantity, List<LootTableEvaluatorOutput> lootTableOutputList, IDataVersionProvider dataVersionProvider)
		{
			var success = true;

			if (this.OnCommandBatch != null)
			{
				OnCommandBatch(true);
			}
			
			for (int i = 0; i < quantity; ++i)
			{
				LootTableEvaluatorOutput gachaOutput;

				if (OpenGacha(item, lootTableName, out gachaOutput, dataVersionProvider))
				{
					lootTableOutputList.Add(gachaOutput);
				}
				else
				{
					success = false;
					break;
				}
			}

			if (this.OnCommandBatch != null)
			{
				OnCommandBatch(false);
			}

			return success;
		}

		/// <summary>
		/// Opens one gacha item locally. Loot is rolled with a provider seeded by the item id and
		/// the gacha roll sequence from meta; after a successful roll the cost is debited by def
		/// id, one unit of the item is debited, the roll sequence advanced and the loot credited.
		/// The opening is recorded as a ticket for EndGachaManagement rather than as a command.
		/// </summary>
		public bool OpenGacha(ItemInstanceDTO item, string lootTableName, out LootTableEvaluatorOutput lootOutput, IDataVersionProvider dataVersionProvider)
		{
			lootOutput = null;

			if (item == null || item.quantity == 0)
			{
				return false;
			}

			var instance = SimDataManager.GetDatabaseSimItemDefinition((int)item.itemDef_id, 1);

			// Cost is the product cast down to int. Example: goldRatio 0.5 and lootValue 300 give
			// 150; a product of 150.9 would give 150.
			var expectedCost = (int)(instance.goldRatio * instance.lootValue);
			if (!ValidateQuantity(3002, expectedCost))
			{
				return false;
			}

			var meta = MetaHelper.GetMetaMap(item);
			int rollSeq = int.Parse(MetaHelper.ReadMetaValue(meta, "d459bcea-128f-4b24-abfb-37ce29ec2629"));
			lootOutput = BlackcombInventoryLootHelpers.DoLootForGacha(
				SimDataManager,
				item.itemDef_id,
				new HashExRandomProvider(item.id, rollSeq),
				1,
				dataVersionProvider
			);
			
			// The roll happens before any debit, so a failed roll leaves gold and the ticket item
			// untouched.
			if (lootOutput.Result != LootTableEvaluationResult.Success)
			{
				Console.WriteLine("[GachaLootError] " + lootOutput.Result + ": " + lootOutput.ErrorString);
				return false;
			}

			List<ItemInstanceDTO> goldConsumedItemInstanceDTOs;
			if (!Debit(3002, expectedCost, out goldConsumedItemInstanceDTOs))
			{
				return false;
			}

			if (!Debit(item, 1))
			{
				Console.WriteLine("[GachaDebitError] failed to debit");
				return false;
			}

			meta["d459bcea-128f-4b24-abfb-37ce29ec2629"] = (rollSeq + 1).ToString();
			item.meta = JSON.Dump(meta, EncodeOptions.NoTypeHints);

			UpdateItemInMemory(item);
			AwardItemsFromLoot(lootOutput);
			itemTxClient.BuildLookupTables();

			var gachaTicket = new GachaTicketDTO
			{
				ItemInstanceId = item.id,
				ItemDefId = item.itemDef_id,
				RollSequence = rollSeq
			};
			// The ticket keeps the roll sequence used for this opening, from before the increment.
			openedGachaTickets.Add(gachaTicket);

			if (OnGachaTicketAdded != null)
			{
				OnGachaTicketAdded();
			}

			return true;
		}
		
		/// <summary>
		/// Sends every item sitting in slots 2000 or 2002 toward its default slot: stackable items
		/// are merged into existing stacks first, and others are moved whole.
		/// </summary>
		void ProcessOverflow()
		{
			var overflowItems = GetItemsInTempOrOverflow();
			foreach (var overflowItem in overflowItems)
			{
				long defaultSlotId;
				// Items with no default slot stay where they are.
				if (!SlotId.TryGetDefaultSlot(overflowItem.itemDef_id, out defaultSlotId))
				{
					continue;
				} 
				
				var itemDef = itemTxClient.GetItemDef(overflowItem.itemDef_id);
				if (itemDef.isStackable)
				{
					ProcessOverflowStackable(overflowItem, itemDef, defaultSlotId);
				}
				else
				{
					ProcessOverflowNonStackable(overflowItem, defaultSlotId);
				}
			}
		}

		void ProcessOverflowNonStackable(ItemInstanceDTO overflowItem, long slotId)
		{
			// A negative sequence means the default slot is full, so the item stays where it is
			// and nothing is queued.
			var itemSequenceId = itemTxClient.FindNextAvailableSequenceInSlot(overflowItem.itemDef_id, slotId, true);
			if (itemSequenceId >= 0)
			{
				// move item, unless it can't be moved
				if (itemTxClient.MoveToSlot(overflowItem.id, slotId, itemSequenceId, true))
				{
					AddCommand(new ItemTxCommandMoveItemToSlotAndSequence
					{
						ItemInstanceId = overflowItem.id,
						SlotId = slotId,
						SlotSequence = itemSequenceId
					});
				}
			}
		}

		/// <summary>
		/// Queues merge commands that spread the overflow quantity over existing stacks of the same
		/// def in the default slot, fullest first, skipping any stack already named as a merge
		/// target in the queue. The cached quantities are not changed here; only commands are
		/// queued.
		/// </summary>
		void ProcessOverflowStackable(ItemInstanceDTO overflowItem, ItemDefDTO itemDef, long slotId)
		{
			var itemInstancesCanFit = itemTxClient.userItemInstanceCache.Values.Where(
				(i) => i.itemDef_id == itemDef.id && i.itemSlot_id == slotId && i.quantity < itemDef.maxQuantity
			);

			// Example: maxQuantity 99, overflow 50, stacks of 80 and 60. The first takes 19,
			// leaving 31; the second has 39 free, takes 31, and the loop stops at 0.
			var orderedItemInstanceCanFit = itemInstancesCanFit.OrderByDescending(i => i.quantity);

			var overflowItemCount = overflowItem.quantity;
			foreach (var itemInstance in orderedItemInstanceCanFit)
			{
				// check if item has already been added to list for an ItemMergeStackCommand
				bool alreadyOnMergeParamsList = false;
				// A stack already named as addToItemInstanceId by a queued merge is skipped, since
				// its cached quantity does not reflect that merge.
				for (int i = commands.Count, j = 0; j < i; j++)
				{
					var command = commands[j];
					if (command is ItemTxCommandMergeStack)
					{
						var mergeCmd = command as ItemTxCommandMergeStack;
						if (mergeCmd.addToItemInstanceId == itemInstance.id)
						{
							alreadyOnMergeParamsList = true;
							break;
						}
					}
				}

				// if item is already in the merge param list, continue to the next item
				if (alreadyOnMergeParamsList)
				{
					continue;
				}

				int itemFreeSpace = itemDef.maxQuantity - itemInstance.quantity;

				int quantityToMoveToCurrentItem = 0;
				if (itemFreeSpace >= overflowItemCount)
				{
					quantityToMoveToCurrentItem = overflowItemCount;
					overflowItemCount = 0;
				}
				else if (itemFreeSpace < overflowItemCount)
				{
					quantityToMoveToCurrentItem = itemFreeSpace;
					overflowItemCount -= itemFreeSpace;
				}

				var cmd = new ItemTxCommandMergeStack
				{
					takeFromItemInstanceId = overflowItem.id,
					addToItemInstanceId = itemInstance.id,
					addToSlot = itemInstance.itemSlot_id.Value,
					quantityToMove = quantityToMoveToCurrentItem,
					itemDefId = overflowItem.itemDef_id
				};

				AddCommand(cmd);

				if (overflowItemCount == 0)
				{
					break;
				}
			}

			// In case there is nothing left to merge with and item has to remain in tempOrOverflow
			if (overflowItemCount > 0)
			{
				// Whatever could not be merged moves as a whole instance to the next free sequence
				// in the default slot, alongside any merge commands already queued from it; a
				// negative sequence leaves it in place.
				int itemSequenceId = itemTxClient.FindNextAvailableSequenceInSlot(overflowItem.itemDef_id, slotId, true);
				if (itemSequenceId > -1)
				{
					// move item, unless it can't be moved
					if (itemTxClient.MoveToSlot(overflowItem.id, slotId, itemSequenceId, true))
					{
						AddCommand(new ItemTxCommandMoveItemToSlotAndSequence
						{
							ItemInstanceId = overflowItem.id,
							SlotId = slotId,
							SlotSequence = itemSequenceId
						});
					}
				}
			}
				
		}
		#endregion

		/// <summary>
		/// Closes an inventory session and sends it. Overflow moves, lock changes and a
		/// representative change are queued first, then the queue is either answered with a mock
		/// success when empty or posted as one request. On success with the expected result code
		/// the placeholders are dropped and the server output applied; on any other result or a
		/// failed request the snapshot is restored and Error set.
		/// </summary>
		public IServiceRequest<BlackcombItemTxUpdateResponse> EndInventoryManagement(int[] completedTutorialIds = null)
		{
			ActiveManagement = Management.None;

			if (OnEndInventoryManagement != null)
			{
				OnEndInventoryManagement();
			}

			// Runs before the lock and representative checks, so their commands follow any
			// overflow moves in the queue.
			ProcessOverflow();

			// IsLocked is true when the current value equals the same marker IsItemLocked checks;
			// items whose lock value did not change queue nothing.
			foreach (var item in itemTxClient.GetItemInstancesFromSlotNo(1))
			{
				var currLockedState = GetLockState(item);
				string prevLockedState;
				if (!this._itemLockState.TryGetValue(item.id, out prevLockedState))
				{
					continue;
				}

				if (currLockedState != prevLockedState)
				{
					var cmd = new ItemTxCommandLockItem
					{
						ItemInstanceId = item.id,
						IsLocked = currLockedState == "6506"
					};
					AddCommand(cmd);
				}
			}
			// Cleared so the next session starts from its own snapshot.
			this._itemLockState.Clear();

			// Both sequences are resolved in slot 1, so both characters must still be there for
			// their def ids to be read.
			if (playerClient.Player.repCharacterSequence != _repCharacterSequence)
			{
				var cmd = new ItemTxCommandSetRepChar()
				{
					repCharacterSequence = playerClient.Player.repCharacterSequence,
					prevRepCharacterSequence = this._repCharacterSequence,
					repChar_ItemDef_Id = itemTxClient.GetItemInstanceFromSlotSequence(1, playerClient.Player.repCharacterSequence).itemDef_id,
					prevRepChar_ItemDef_Id = itemTxClient.GetItemInstanceFromSlotSequence(1, this._repCharacterSequence).itemDef_id
				};
				AddCommand(cmd);
			}

			// The session check comes after the commands above are queued; beginCalled is cleared
			// only once it passes.
			ValidateBeginCalled("EndInventoryManagement");

			beginCalled = false;
			Error = string.Empty;

			// An empty queue gets a mock OK response with no outputs and no network call, and the
			// caches stay as they are.
			if (commands.Count == 0)
			{
				var txP = new ItemTxResponse.TxOutputDTO
				{
					txInstanceOutputs = new ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO[0]
				};
				BlackcombItemTxUpdateResponse resp = new BlackcombItemTxUpdateResponse
				{
					Result = ItemTxResultCodes.OK,
					Output = txP,
					ErrorString = String.Empty
				};
				return new MockServiceRequest<BlackcombItemTxUpdateRequest, BlackcombItemTxUpdateResponse>().WithMockSuccess(resp);
			}

			var updateRequest = new BlackcombItemTxUpdateRequest();
			// Each queued command is converted by ToCommand in queue order.
			updateRequest.Commands = commands.Select(i => ToCommand(i)).ToList();
            updateRequest.tutorialDTO = new BlackcombTutorialDTO
            {
                completedTutorialIds = completedTutorialIds,
            };

			DidSendRequestAfterEndManagement = true;

			return this.CreatePostServiceRequest<BlackcombItemTxUpdateRequest, BlackcombItemTxUpdateResponse>()
				.WithPostBody(updateRequest)
				.WithSuccessHandler((resp) =>
				{
					commands.Clear();

					// Only this fixed result code counts as success; any other result restores the
					// snapshot.
					if (resp.Result == "BCC5371D2CA6C6118137F6193AC91721")
					{
						// Placeholder instances from Credit are removed before UpdateUserCache
						// applies the server's instances.
						RemoveItemsFromMemory(this.createdItemInstances);
						
						itemTxClient.UpdateUserCache(resp.Output);

						// Item deltas are passed on per instance output so in-game notifications
						// reflect what the server changed.
						for (var i = 0; i < resp.Output.txInstanceOutputs.Length; ++i)
						{
							inGameNotificationsClient.UpdateItemDeltas(resp.Output.txInstanceOutputs[i].itemDeltas);
						}

						challengesClient.UpdateChallengeData(resp.ChallengeResponse);
					}
					else
					{
						RepairItemTxCache();

                        if(string.IsNullOrEmpty(resp.ErrorString))
                        {
                            this.Error = resp.Result.ToString();
                        }
                        else
                        {
						    this.Error = resp.ErrorString;
                        }

						// Error ends as the formatted Result and message, with a generic message
						// when the response carries none.
						string suffix = "An unexpected error occurred.";
						if(!string.IsNullOrEmpty(resp.ErrorString))
						{
							suffix = resp.ErrorString;
						}
						this.Error = string.Format("Result = {0}, VerbiageStringId = {1}", resp.Result, suffix);
					}
				})
				.WithFailureHandler((failedRequest, reason, description) =>
				{
					// On a failed request the queue is dropped, the snapshot restored and the
					// failure description kept in Error.
					Error = description;
					commands.Clear();
					RepairItemTxCache();
					return false;
				}
			);
		}

		#region Commands

		/// <summary>
		/// Wraps a command as its type name plus its serialised form, the shape the update request
		/// carries.
		/// </summary>
		ItemTxCommandDTO ToCommand(ItemTxCommand command)
		{
			var dto = new ItemTxCommandDTO();
			dto.Type = command.Type;
			dto.Data = ItemTxCommand.Serialize(command);
			return dto;
		}
		#endregion commands

		#region Gacha endmanagement

		/// <summary>
		/// Closes a gacha session and sends its tickets. The session check runs before anything
		/// else here. With no tickets it returns a mock success holding one successful instance
		/// output and makes no network call. A success handler that sees a successful instance
		/// result and gacha result drops the placeholders and applies the server output; any other
		/// outcome restores the snapshot.
		/// </summary>
		public IServiceRequest<BlackcombGachaResponse> EndGachaManagement(int[] completedTutorialIds = null)
		{
			ValidateBeginCalled("EndGachaManagement");

			beginCalled = false;
			Error = string.Empty;

			ActiveManagement = Management.None;
			if (OnEndGachaManagement != null)
			{
				OnEndGachaManagement();
			}

			if (openedGachaTickets.Count == 0)
			{
				var txP = new ItemTxResponse.TxOutputDTO
				{
					txInstanceOutputs = new []
					{
						new ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO
						{
							result = ItemTxResponse.Result.Success
						}
					}
				};
				var resp = new ItemTxResponse
				{
					txOutput = txP
				};
				var gachaResp = new BlackcombGachaResponse
				{
					gachaResult = OpenGachaResult.Success,
					lootResult = LootTableEvaluationResult.Success,
					txResponse = resp
				};
				return new MockServiceRequest<BlackcombGachaRequest, BlackcombGachaResponse>().WithMockSuccess(gachaResp);
			}

			var request = new BlackcombGachaRequest();
			request.tickets = openedGachaTickets.ToArray();

			request.tutorialDTO = new BlackcombTutorialDTO
			{
				completedTutorialIds = completedTutorialIds,
			};

			DidSendRequestAfterEndManagement = true;

			return this.CreatePostServiceRequest<BlackcombGachaRequest, BlackcombGachaResponse>()
				.WithPostBody(request)
				.WithFailureHandler((failedRequest, reason, description) =>
				{
					// On failure Error holds the HTTP status, and the tickets are dropped with the
					// snapshot restored.
					Error = "Request failed. HttpStatus is " + failedRequest.HttpStatusCode;
					openedGachaTickets.Clear();
					RepairItemTxCache();
					return false;
				})
				.WithSuccessHandler((resp) =>
				{
					openedGachaTickets.Clear();

					// Single throws unless the response holds exactly one instance output.
					var txInstanceResponse = resp.txResponse.txOutput.txInstanceOutputs.Single();
					if (txInstanceResponse.result.IsSuccessful() && resp.gachaResult == OpenGachaResult.Success)
					{
						RemoveItemsFromMemory(this.createdItemInstances);
						itemTxClient.UpdateUserCache(resp.txResponse);
						inGameNotificationsClient.UpdateItemDeltas(txInstanceResponse.itemDeltas);
						challengesClient.UpdateChallengeData(resp.challengeResponse);
					}
					else
					{
						RepairItemTxCache();
						Error = txInstanceResponse.result.ToString();
					}
				}
			);
		}
		#endregion

		#region Sacrifice

		/// <summary>
		/// Sends the hash at once, outside any session; nothing is applied to the caches here.
		/// </summary>
		public IServiceRequest<BlackcombSacrificeLootResponse> RequestUnclaimedLoot(ulong requestHash)
		{
			var request = new BlackcombSacrificeLootRequest
			{
				requestHash = requestHash
			};

			return this.CreatePostServiceRequest<BlackcombSacrificeLootRequest, BlackcombSacrificeLootResponse>()
				.WithPostBody(request);
		}

		#endregion

		#region Fragment and Display convert

		/// <summary>
		/// Sends the fragment's def id at once, outside any session. The rewards are merged into
		/// the cache and notifications only when the result matches a fixed code.
		/// </summary>
		public IServiceRequest<BlackcombFragmentConvertResponse> ConvertFragments(ItemInstanceDTO fragment)
		{
			var request = new BlackcombFragmentConvertRequest
			{
				fragmentDefId = fragment.itemDef_id
			};
			return this.CreatePostServiceRequest<BlackcombFragmentConvertRequest, BlackcombFragmentConvertResponse>()
				.WithPostBody(request)
				.WithSuccessHandler((resp) =>
				{
					if (resp.result == "D4A729D151E92F5998D35FA6095908C9") 
					{
						itemTxClient.UpdateUserCache(resp.rewards);
                        for (var i = 0; i < resp.rewards.txInstanceOutputs.Length; ++i)
                        {
                            inGameNotificationsClient.UpdateItemDeltas(resp.rewards.txInstanceOutputs[i].itemDeltas);
                        }
					}
				})
				.WithFailureHandler((reqInfo, reason, desc) =>
				{
					return true;
				});
		}

		/// <summary>
		/// Like ConvertFragments but for claiming an item; on the matching result code the
		/// challenge data is also updated.
		/// </summary>
		public IServiceRequest<BlackcombFragmentClaimResponse> ClaimItemFromFragments(ItemInstanceDTO fragment)
		{
			var request = new BlackcombFragmentClaimRequest
			{
				fragmentDefId = fragment.itemDef_id
			};
			return this.CreatePostServiceRequest<BlackcombFragmentClaimRequest, BlackcombFragmentClaimResponse>()
				.WithPostBody(request)
				.WithSuccessHandler((resp) =>
				{
					if (resp.result == "434FCA7E3230C40DFFDFFD14E2291257") 
					{
						itemTxClient.UpdateUserCache(resp.rewards);
                        for (var i = 0; i < resp.rewards.txInstanceOutputs.Length; ++i)
                        {
                            inGameNotificationsClient.UpdateItemDeltas(resp.rewards.txInstanceOutputs[i].itemDeltas);
                        }
						challengesClient.UpdateChallengeData(resp.challengeResponse);
					}
				})
				.WithFailureHandler((reqInfo, reason, desc) =>
				{
					return false;
				});
		}

		/// <summary>
		/// Sends the characters by slot id and sequence at once, outside any session. A null list
		/// is logged and answered with a mock response carrying a fixed result string, without a
		/// network call.
		/// </summary>
		public IServiceRequest<BlackcombSacrificeResponse> SacrificeCharacters(List<ItemInstanceDTO> characters, ulong reqHash = 0)
		{
			if (characters == null)
			{
				GARLETORDebug.LogError("SacrificeCharacters: The list of characters to sacrifice is null.");
				var request = new BlackcombSacrificeRequest();
				var resp = new BlackcombSacrificeResponse
				{
					sacrificeResult = "ED9CFB50A6BFAD76754FAA50B82FBD48"
				};

				return new MockServiceRequest<BlackcombSacrificeRequest, BlackcombSacrificeResponse>()
					.WithMockSuccess(resp)
					.WithPostBody(request);
			}

			// itemSlot_id.Value throws when a character has no slot.
			var items = new List<SacrificeItemRequest>(characters.Count);
			for(int i=0; i < characters.Count; ++i)
			{
				items.Add( new SacrificeItemRequest
				{
					itemSlotId = characters[i].itemSlot_id.Value,
					itemSequenceId = characters[i].itemSlotSequence
				});
			}
			var updateRequest = new BlackcombSacrificeRequest
			{
				requestHash = reqHash,
				sacrificeItems = items
			};

			return this.CreatePostServiceRequest<BlackcombSacrificeRequest, BlackcombSacrificeResponse>()
				.WithPostBody(updateRequest)
				.WithSuccessHandler((resp) =>
				{
					// Only on a match are the sacrificed characters removed locally, then both the
					// loot and the inventory output applied; loot deltas alone go to
					// notifications.
					if (resp.sacrificeResult == AuthenticatePhotonClientResponse.StopAllConnections("触", 9702))
					{
						RemoveItemsFromMemory(characters);
						itemTxClient.UpdateUserCache(resp.loot);
						itemTxClient.UpdateUserCache(resp.invMngOutput);
						for (var i = 0; i < resp.loot.txInstanceOutputs.Length; ++i)
						{
							inGameNotificationsClient.UpdateItemDeltas(resp.loot.txInstanceOutputs[i].itemDeltas);

						}						
						challengesClient.UpdateChallengeData(resp.challengeResponse);
					}
				})
				.WithFailureHandler((reqInfo, reason, desc) =>
				{
					return false;
				});
		}

		#endregion
		#region Reaper's ap interval rewards

		/// <summary>
		/// Sends the reward type at once; the player record is replaced from the response only when
		/// its result matches the computed value.
		/// </summary>
		public IServiceRequest<IntervalRewardFirstInteractResponse> MarkFirstIntervalRewardInteraction(int rewardType)
		{
			var request = new IntervalRewardFirstInteractRequest
			{
				rewardType = rewardType
			};
			return this.CreatePostServiceRequest<IntervalRewardFirstInteractRequest, IntervalRewardFirstInteractResponse>()
				.WithPostBody(request)
				.WithSuccessHandler((resp) =>
				{
					if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 7487))
					{
						playerClient.Update(resp.updatedPlayer);
					}
				});
		}

        /// <summary>
        /// On a matching result the player record is updated and the response kept, but its rewards
        /// are not applied; IntervalRewardUpdateInventory does that later. The ids passed in go
        /// into completedTutorialIds as given.
        /// </summary>
        public IServiceRequest<BlackcombIntervalRewardClaimResponse> ClaimIntervalReward(int rewardType, int[] uncompletedTutorialIds)
		{
            var request = new BlackcombIntervalRewardClaimRequest
            {
                rewardType = rewardType,
                tutorialDto = new BlackcombTutorialDTO
                {
                    completedTutorialIds = uncompletedTutorialIds,
                }
            };
			return this.CreatePostServiceRequest<BlackcombIntervalRewardClaimRequest, BlackcombIntervalRewardClaimResponse>()
				.WithPostBody(request)
				.WithSuccessHandler((resp) =>
				{
					if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 5561))
					{
                        intervalRewardResp = resp;
						playerClient.Update(resp.updatedPlayer);
					}
				});
		}

        /// <summary>
        /// Applies the rewards kept by ClaimIntervalReward once and clears them, so a second call
        /// does nothing until another claim succeeds.
        /// </summary>
        public void IntervalRewardUpdateInventory()
        {
            if (intervalRewardResp != null)
            {
                itemTxClient.UpdateUserCache(intervalRewardResp.rewards);
                intervalRewardResp = null;
            }
        }

		#endregion

        /// <summary>
        /// Sends one purchase command of type "ProductPurchase" straight away, outside the queued
        /// session, and applies the server output on success without checking a result code.
        /// </summary>
        public IServiceRequest<BlackcombItemTxUpdateResponse> RefillStamina(string productId, string offerToken)
        {
			var refillStamina = new ItemTxCommandRefilStamina
			{
				productId = productId,
				offerToken = offerToken
			};

			var command = new ItemTxCommandDTO();
			command.Type = "ProductPurchase";
			command.Data = ItemTxCommand.Serialize(refillStamina);

			var updateRequest = new BlackcombItemTxUpdateRequest();
			updateRequest.Commands = new List<ItemTxCommandDTO>() { command };

			return this.CreatePostServiceRequest<BlackcombItemTxUpdateRequest, BlackcombItemTxUpdateResponse>()
				.WithPostBody(updateRequest)
				.WithSuccessHandler((resp) => {
					itemTxClient.UpdateUserCache(resp.Output);
				});
        }

		#region Inventory helpers

		/// <summary>
		/// Debits quantity across the instances of a def in the order itemTxClient returns them.
		/// Example: instances of 5 and 10 with quantity 12 empty the first, leaving 7, then take 7
		/// from the second and return true. When the instances run out first it returns false with
		/// the earlier instances already debited. The touched instances come back through
		/// itemInstanceDTOList.
		/// </summary>
		public bool Debit(long itemDefId, long quantity, out List<ItemInstanceDTO> itemInstanceDTOList)
		{
			itemInstanceDTOList = new List<ItemInstanceDTO>();
			if (quantity == 0)
			{
				return true;
			}

			itemTxClient.GetItemInstancesFromItemDefId(itemDefId, out itemInstanceDTOList);
			if (itemInstanceDTOList == null || itemInstanceDTOList.Count == 0)
			{
				return false;
			}

			var success = true;
			foreach (var instance in itemInstanceDTOList)
			{
				if (instance.quantity >= quantity)
				{
					return success && Debit(instance, quantity);
				}

				quantity -= instance.quantity;
				success = success && Debit(instance, instance.quantity);
			}

			return false;
		}

		/// <summary>
		/// Takes quantity from one instance or nothing at all; a zero quantity succeeds without
		/// touching the instance.
		/// </summary>
		public bool Debit(ItemInstanceDTO itemInstanceDTO, long quantity)
		{
			if (quantity == 0)
			{
				return true;
			}

			if (itemInstanceDTO.quantity < quantity)
			{
				return false;
			}

			// An instance that reaches zero is flagged destroyed, and UpdateItemInMemory then
			// removes it from the cache.
			itemInstanceDTO.quantity -= (int)quantity;
			if (itemInstanceDTO.quantity <= 0)
			{
				itemInstanceDTO.isDestroyed = true;
			}

			return true;
		}

		/// <summary>
		/// Adds quantity of a def locally. A new instance is made when none exists or the def is
		/// not stackable, placed in slotId or the default slot for the def's data type and at
		/// slotSequence or the next free sequence there. A stackable def with an existing instance
		/// is added to the first one. Returns false for an unknown def or when a required slot or
		/// sequence is missing.
		/// </summary>
		public bool Credit(long itemDefId, long quantity, out ItemInstanceDTO itemInstanceDTO, long? slotId = null, long? slotSequence = null)
		{
			itemInstanceDTO = null;

			List<ItemInstanceDTO> existingInstances;
			itemTxClient.GetItemInstancesFromItemDefId(itemDefId, out existingInstances);
			var itemDef = itemTxClient.GetItemDef(itemDefId);
			if (itemDef == null)
			{
				return false;
			}

			if (existingInstances == null || existingInstances.Count == 0 || !itemDef.isStackable)
			{
				if (!slotId.HasValue)
				{
					var dataType = GetDataTypeFromId(itemDefId);
					slotId = SlotId.GetDefaultSlotForSimDataType(dataType);
				}

				if (!slotSequence.HasValue)
				{
					slotSequence = itemTxClient.FindNextAvailableSequenceInSlot(itemDefId, slotId, true);
				}

				// A -1 slot or sequence means no room, which fails only for defs that require a
				// slot.
				if (itemDef.isSlotRequired && (!slotId.HasValue || slotId == -1 || slotSequence == -1))
				{
					return false;
				}

				// temporary negative id until the server assigns the real one
				itemInstanceDTO = new ItemInstanceDTO
				{
					id = new Random(createdItemInstances.Count).Next(int.MinValue, 0),
					itemDef_id = itemDefId,
					itemSlot_id = slotId,
					itemSlotSequence = slotSequence.Value,
					quantity = (int)quantity
				};
				// Every new instance is tracked so the End success handlers can remove it. Its id
				// comes from a Random seeded with the number of instances created so far and falls
				// between int.MinValue and -1.
				createdItemInstances.Add(itemInstanceDTO);
			}
			else
			{
				// Stackable items with an existing instance are added to the first one, ignoring
				// slotId and slotSequence and with no maxQuantity check.
				itemInstanceDTO = existingInstances[0];
				itemInstanceDTO.quantity += (int)quantity;
			}

			return true;
		}

		/// <summary>
		/// Adds to one instance only when the result stays within the def's maxQuantity. Example:
		/// 95 plus 10 against a maximum of 99 returns false and leaves the instance as it was.
		/// </summary>
		public bool Credit(ItemInstanceDTO itemInst, long quantity)
		{
			var itemDef = itemTxClient.GetItemDef(itemInst.itemDef_id);
			long newQuantity = itemInst.quantity + quantity;
			if (newQuantity > itemDef.maxQuantity)
			{
				return false;
			}

			itemInst.quantity = (int)newQuantity;
			return true;
		}

		public List<ItemInstanceDTO> GetItemsInTempOrOverflow()
		{
			// Slot ids 2000 and 2002 both count; ProcessOverflow works through this list.
			return itemTxClient.userItemInstanceCache.Values
				.Where(i => i.itemSlot_id == 2002 || i.itemSlot_id == 2000)
				.ToList();
		}

		/// <summary>
		/// An instance emptied and flagged destroyed is removed and no longer marked new; any other
		/// instance is written back under its id.
		/// </summary>
		void UpdateItemInMemory(ItemInstanceDTO item)
		{
			if (item.quantity <= 0 && item.isDestroyed)
			{
				itemTxClient.userItemInstanceCache.Remove(item.id);
				inGameNotificationsClient.MarkAsNotNewItem(item.id);
			}
			else
			{
				itemTxClient.userItemInstanceCache[item.id] = item;
			}
		}

		void UpdateItemsInMemory(List<ItemInstanceDTO> items)
		{
			foreach (var item in items)
			{
				UpdateItemInMemory(item);
			}
		}

		void RemoveItemsFromMemory(List<ItemInstanceDTO> items)
		{
			foreach (var item in items)
			{
				RemoveItemFromMemory(item);
			}
		}

		/// <summary>
		/// Removes the instance from the cache and clears its new-item mark, whatever its quantity.
		/// </summary>
		void RemoveItemFromMemory(ItemInstanceDTO item)
		{
			itemTxClient.userItemInstanceCache.Remove(item.id);
			inGameNotificationsClient.MarkAsNotNewItem(item.id);
		}

		/// <summary>
		/// Credits one loot result into the cache. Characters and talismans take free sequences
		/// from slots 1 and 1003, gathered once up front and handed out in order, and move to slot
		/// 2002 when those run out. Other items go to their default slot, and each currency goes to
		/// slot 2001 at a fixed sequence.
		/// </summary>
		void AwardItemsFromLoot(LootTableEvaluatorOutput lootOutput)
		{
			bool hasCharacters = false;
			bool hasTalismans = false;
			foreach (var lootItem in lootOutput.Items)
			{
				if (lootItem.Type == SimLootType.Character)
				{
					hasCharacters = true;
				}
				else if (lootItem.Type == SimLootType.Talisman)
				{
					hasTalismans = true;
				}
			}

			// free sequences are looked up once, then handed out in order
			var availableSequences = new Dictionary<SimLootType, Queue<long>>(3);
			if (hasCharacters)
			{
				availableSequences[SimLootType.Character] = FindAllAvailableSequencesInSlot(1);
			}
			if (hasTalismans)
			{
				availableSequences[SimLootType.Talisman] = FindAllAvailableSequencesInSlot(1003);
			}

			foreach (var lootItem in lootOutput.Items)
			{
				ItemInstanceDTO instance;
				if (lootItem.Type == SimLootType.Character || lootItem.Type == SimLootType.Talisman)
				{
					Queue<long> sequences;
					// The queue exists only for types present in the loot; an empty queue sends
					// the item to the temp slot like a missing one.
					if (availableSequences.TryGetValue(lootItem.Type, out sequences) && sequences.Count > 0)
					{
						long targetSlotId = lootItem.Type == SimLootType.Character ? 1 : 1003;
						Credit(lootItem.ReferenceID, (int)lootItem.Quantity, out instance, targetSlotId, sequences.Dequeue());
					}
					else
					{
						// no room left, the item goes to the temp slot
						Credit(lootItem.ReferenceID, (int)lootItem.Quantity, out instance, 2002, null);
						// Logs only when a queue existed but ran out and Credit still made no
						// instance.
						if (instance == null && sequences != null)
						{
							GARLETORDebug.LogError("AwardItemsFromLoot: could not credit item " + lootItem.ReferenceID + " to the temp slot.");
						}
					}
				}
				else
				{
					Credit(lootItem.ReferenceID, (int)lootItem.Quantity, out instance);
				}

				if (instance != null)
				{
					UpdateItemInMemory(instance);
				}
			}

			// Quantities of zero or less are skipped; currencies are stackable in practice here,
			// so an existing instance simply grows, and a new one lands in slot 2001 at the given
			// sequence.
			Action<long, long, long> awardCurrency = (currencyDefId, quantity, slotSequence) =>
			{
				if (quantity > 0)
				{
					ItemInstanceDTO currencyInstance;
					Credit(currencyDefId, (int)quantity, out currencyInstance, 2001, slotSequence);
					UpdateItemInMemory(currencyInstance);
				}
			};

			awardCurrency(3003, lootOutput.Premium.Quantity, 3);
			awardCurrency(3000, lootOutput.Stamina.Quantity, 1);
			awardCurrency(3002, lootOutput.Gold.Quantity, 2);
			awardCurrency(3004, lootOutput.Social.Quantity, 4);
			awardCurrency(3007, lootOutput.APVPCoin.Quantity, 6);
			awardCurrency(3005, lootOutput.APVPTicket.Quantity, 5);
		}

		/// <summary>
		/// Maps a def to a data type by tag id in a fixed order, so the first matching tag wins.
		/// Example: a def tagged 9 and 3 returns Echoes. A def with none of these tags throws.
		/// </summary>
		public SimDataTypes GetDataTypeFromId(long itemDefId)
		{
			if (itemTxClient.HasItemDefTagId(itemDefId, 2) || itemTxClient.HasItemDefTagId(itemDefId, 1))
			{
				return SimDataTypes.Characters;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 9))
			{
				return SimDataTypes.Echoes;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 5))
			{
				return SimDataTypes.Souls;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 4))
			{
				return SimDataTypes.Runes;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 3))
			{
				return SimDataTypes.Talisman;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 17))
			{
				return SimDataTypes.Fragments;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 7))
			{
				return SimDataTypes.ResourceType;
			}
			if (itemTxClient.HasItemDefTagId(itemDefId, 11))
			{
				return SimDataTypes.Modifier;
			}

			throw new Exception(string.Format("Unable to determine the sim data type for itemDefId {0}", itemDefId));
		}

		/// <summary>
		/// Sums the def's instances until the expected quantity is covered. Example: 12 needed from
		/// instances of 5 and 10 leaves 7, then -3, and returns true. A zero quantity passes at
		/// once.
		/// </summary>
		bool ValidateQuantity(long itemDefId, long expectedQuantity)
		{
			if (expectedQuantity == 0)
			{
				return true;
			}

			List<ItemInstanceDTO> instances;
			itemTxClient.GetItemInstancesFromItemDefId(itemDefId, out instances);
			for (int i = 0; i < instances.Count; i++)
			{
				expectedQuantity -= instances[i].quantity;
				if (expectedQuantity <= 0)
				{
					return true;
				}
			}

			return false;
		}

		bool ValidateQuantity(ItemInstanceDTO item, long expectedQuantity)
		{
			// A zero quantity passes even with a null item; otherwise the item must exist and hold
			// at least that many.
			return expectedQuantity == 0 || (item != null && item.quantity >= expectedQuantity);
		}

		public Queue<long> FindAllAvailableSequencesInSlot(long slotId)
		{
			// Free sequences come back as a queue so AwardItemsFromLoot can hand them out one per
			// item.
			var sequences = itemTxClient.FindAllAvailableSequencesInSlot(slotId, ITEM_SLOT_SEQUENCE_WARN_LIMIT, ITEM_SLOT_SEQUENCE_MAX_LIMIT);
			return new Queue<long>(sequences);
		}

		/// <summary>
		/// True when either of two meta key and value pairs matches; missing keys are not created.
		/// </summary>
		public bool IsItemLocked(Dictionary<string, string> meta)
		{
			return MetaHelper.ReadMetaValue(meta, "6995", createIfNotExists: false) == "6506"
				|| MetaHelper.ReadMetaValue(meta, "5428", createIfNotExists: false) == "5880";
		}

		public bool IsDefending(Dictionary<string, string> meta)
		{
			return MetaHelper.ReadMetaValue(meta, "8807", createIfNotExists: false) == "6960";
		}

		/// <summary>
		/// Returns the first expansion definition, in list order, whose limitExpansion exceeds the
		/// slot's current added limit. Example: added limit 10 with definitions at 5, 10, 20 and 30
		/// returns 20. Returns null, logging when the slot has no definitions, when none is higher.
		/// </summary>
		public SimSlotExpansionDefinition GetNextSlotExpansionDef(long slotId)
		{
			int addedLimit = GetAddedSlotExpansionLimit(slotId);
			List<SimSlotExpansionDefinition> expansionDefs = null;
			if (!SimDataManager.SlotExpansionIndex.TryGetValue(slotId, out expansionDefs))
			{
				GARLETORDebug.LogError("No slot expansion definitions for slotId : " + slotId);
			}

			SimSlotExpansionDefinition nextDef = null;
			if (expansionDefs != null)
			{
				for (int i = 0; i < expansionDefs.Count; i++)
				{
					if (expansionDefs[i].limitExpansion > addedLimit)
					{
						nextDef = expansionDefs[i];
						break;
					}
				}
			}

			return nextDef;
		}

		/// <summary>
		/// A slot without an expansion item counts as 0 added.
		/// </summary>
		public int GetAddedSlotExpansionLimit(long slotId)
		{
			var expansionItem = itemTxClient.GetSlotExpansionItem(slotId);
			if (expansionItem == null)
			{
				return 0;
			}

			return expansionItem.level;
		}

		/// <summary>
		/// Reached when the expansion item's level, which holds the added limit, is at or above its
		/// def's maxLevel.
		/// </summary>
		public bool IsMaxSlotLimitReached(long slotId)
		{
			var expansionItem = itemTxClient.GetSlotExpansionItem(slotId);
			var itemDef = itemTxClient.GetItemDef(expansionItem.itemDef_id);
			return expansionItem.level >= itemDef.maxLevel;
		}

		/// <summary>
		/// The listed def ids are resolved to ResourceType before the tag-based lookup; every other
		/// id goes through GetDataTypeFromId, which throws when it finds no matching tag.
		/// </summary>
		public SimDataTypes GetSimDataType(long itemDefId)
		{
			switch (itemDefId)
			{
				case 3000:
				case 3002:
				case 3003:
				case 3004:
				case 3005:
				case 3007:
					return SimDataTypes.ResourceType;
			}

			return GetDataTypeFromId(itemDefId);
		}

		#endregion
	}
}
