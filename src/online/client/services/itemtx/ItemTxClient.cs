/*
 * Keeps the user's items and the game's item tables in memory. They are filled from the server's
 * start response and saved through the client cache, so tables the server leaves out can be
 * reloaded. Start sends the stored hashes, and its success handler CacheItemTxData replaces every
 * list and rebuilds the lookup dictionaries. Later, UpdateUserCache and MoveToSlot change item
 * instances in place and rebuild the lookups again. Most lookups read those derived dictionaries,
 * so every change to the lists must be followed by BuildLookupTables. Generator and refill timers
 * use serverTimeDiff to turn the device clock into server time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.client.cache;
using online.common.services.itemtx;

namespace online.client.services.itemtx
{
	/// <summary>
	/// The user's items and the item definitions and transactions of the game, as last sent by the
	/// server, kept in memory and in the client cache, with lookups by id, definition, tag and slot.
	/// </summary>
	public class ItemTxClient : AbstractServiceClient
	{
		/// <summary>
		/// May be null. Every use checks for that, and then nothing is saved or loaded, so tables
		/// the server leaves out come back as empty lists.
		/// </summary>
		private readonly ClientCache _persistentCache;
		private readonly IPersistentEncryptedCache _encryptedCache;
		/// <summary>
		/// CacheItemTxData replaces this object as a whole, and nothing here edits it in place.
		/// GetItemTxs hands out this same object.
		/// </summary>
		private ItemTxCache _itemTxs = new ItemTxCache();

		/// <summary>
		/// Derived indexes that BuildLookupTables rebuilds from scratch out of _itemTxs and
		/// userItemInstanceCache. They go stale if those change without a rebuild.
		/// </summary>
		private Dictionary<long, ItemDefDTO> _itemDefsById = new Dictionary<long, ItemDefDTO>();
		private Dictionary<long, List<ItemDef_itemDefTagDTO>> _tagsByItemDefId = new Dictionary<long, List<ItemDef_itemDefTagDTO>>();
		private Dictionary<long, List<ItemTxParamDTO>> _paramsByItemTxId = new Dictionary<long, List<ItemTxParamDTO>>();
		private Dictionary<long, List<ItemInstanceDTO>> _instancesByItemDefId = new Dictionary<long, List<ItemInstanceDTO>>();
		/// <summary>
		/// Maps slot id to sequence to instance. Items with no slot are left out, and when two
		/// instances share a slot and sequence only the last one enumerated is kept.
		/// </summary>
		private Dictionary<long, Dictionary<long, ItemInstanceDTO>> _instancesBySlot = new Dictionary<long, Dictionary<long, ItemInstanceDTO>>();

		/// <summary>
		/// Keyed by instance id. ApplyDelta and MoveToSlot change it, and SaveItemInstances writes
		/// it to disk.
		/// </summary>
		public Dictionary<long, ItemInstanceDTO> userItemInstanceCache = new Dictionary<long, ItemInstanceDTO>();
		public Dictionary<long, ItemSlotDTO> userItemSlotCache = new Dictionary<long, ItemSlotDTO>();
		/// <summary>
		/// Holds one entry per id, because UpdateUserCache replaces any entry with the same id.
		/// </summary>
		public List<ItemTxParamDelayedDTO> userItemTxParamDelayedCache = new List<ItemTxParamDelayedDTO>();
		public List<ItemTxScheduleInstanceDTO> userItemTxScheduleInstanceCache = new List<ItemTxScheduleInstanceDTO>();
		/// <summary>
		/// A copy of the schedule definitions, used by the generator and refill timers.
		/// </summary>
		public List<ItemTxScheduleDefDTO> userItemTxScheduleDefCache = new List<ItemTxScheduleDefDTO>();

		/// <summary>
		/// True once the server's item data has been cached.
		/// </summary>
		public bool initialized;

		/// <summary>
		/// Seconds the device's clock is ahead of the server's.
		/// </summary>
		public double serverTimeDiff;

		public ItemTxClient(RequestFactory requestFactory, ClientCache persistentCache, IPersistentEncryptedCache encryptedCache)
			: base(requestFactory)
		{
			_persistentCache = persistentCache;
			_encryptedCache = encryptedCache;
		}

		/// <summary>
		/// Sends the hashes of the tables already cached, or an empty set when there is no cache or
		/// nothing is stored, so the server can leave unchanged tables out. It attaches no handler,
		/// so its response is not cached.
		/// </summary>
		public IServiceRequest<StartItemTxSystemResponse> ItemTxSystemStart()
		{
			Dictionary<string, string> txHash = _persistentCache != null ? _persistentCache.LoadCacheHash() : null;
			return CreatePostServiceRequest<StartItemTxSystemRequest, StartItemTxSystemResponse>()
				.WithPostBody(new StartItemTxSystemRequest { txHash = txHash ?? new Dictionary<string, string>() });
		}

		public IServiceRequest<StartItemTxSystemResponse> Start()
		{
			// CacheItemTxData must run on success, or the omitted tables are never reloaded and
			// initialized stays false.
			return ItemTxSystemStart().WithSuccessHandler(CacheItemTxData);
		}

		/// <summary>
		/// Takes the server's item data: what it sent replaces the cached copy, what it left out
		/// (unchanged since the cached hash) is read back from the cache.
		/// </summary>
		public void CacheItemTxData(StartItemTxSystemResponse resp)
		{
			// A null response leaves everything as it was, initialized included.
			if (resp == null)
			{
				return;
			}
			// Each table is taken from the response when sent and saved; otherwise it is reloaded
			// from the cache, as Cached does.
			_itemTxs = new ItemTxCache
			{
				itemDefs = Cached(ItemTxClientCacheKeys.ITEMDEF, resp.itemDefs),
				itemDefTags = Cached(ItemTxClientCacheKeys.ITEMDEFTAG, resp.itemDefTags),
				itemDef_itemDefTags = Cached(ItemTxClientCacheKeys.ITEMDEF_ITEMDEFTAG, resp.itemDef_itemDefTags),
				itemSlots = Cached(ItemTxClientCacheKeys.ITEMSLOT, resp.itemSlots),
				itemTxs = Cached(ItemTxClientCacheKeys.ITEMTX, resp.itemTxs),
				itemTxParams = Cached(ItemTxClientCacheKeys.ITEMTXPARAM, resp.itemTxParams),
				itemTxScheduleDefs = Cached(ItemTxClientCacheKeys.ITEMTXSCHEDULEDEF, resp.itemTxScheduleDefs)
			};
			userItemTxScheduleDefCache = new List<ItemTxScheduleDefDTO>(_itemTxs.itemTxScheduleDefs);
			// Instance ids must be unique, because ToDictionary throws on a repeated key.
			userItemInstanceCache = Cached(ItemTxClientCacheKeys.ITEMINSTANCE, resp.userItemInstances).ToDictionary(i => i.id);
			userItemSlotCache = new Dictionary<long, ItemSlotDTO>();
			// User slots come from the response when sent. Otherwise every cached slot definition
			// is used instead, and a later duplicate id overwrites an earlier one.
			foreach (ItemSlotDTO slot in resp.userItemSlots ?? _itemTxs.itemSlots.ToArray())
			{
				userItemSlotCache[slot.id] = slot;
			}
			userItemTxParamDelayedCache = Cached(ItemTxClientCacheKeys.ITEMTXPARAMDELAYED, resp.userItemTxParamDelayed);
			userItemTxScheduleInstanceCache = Cached(ItemTxClientCacheKeys.ITEMTXSCHEDULEINSTANCE, resp.userItemTxScheduleInstances);
			if (resp.serverTime.HasValue)
			{
				// Device time minus server time: a device clock 10 seconds ahead gives 10. When no
				// server time is sent, the value from the last response is kept.
				serverTimeDiff = (DateTime.UtcNow - resp.serverTime.Value.ToUniversalTime()).TotalSeconds;
			}
			// The hashes are saved only after the tables they describe have been written.
			if (_persistentCache != null && resp.txHash != null)
			{
				_persistentCache.SaveCacheHash(resp.txHash);
			}
			// Lookups are built once every list is in place, and initialized is set last.
			BuildLookupTables();
			initialized = true;
		}

		/// <summary>
		/// A sent array, even an empty one, replaces the stored table. Only a null array means
		/// unchanged; it is read back from the cache, giving an empty list when nothing is stored.
		/// </summary>
		private List<T> Cached<T>(string key, T[] sent)
		{
			if (sent != null)
			{
				if (_persistentCache != null)
				{
					_persistentCache.SaveObjectArray(key, sent);
				}
				return new List<T>(sent);
			}
			T[] stored = _persistentCache != null ? _persistentCache.LoadObjectArray<T>(key) : null;
			return stored != null ? new List<T>(stored) : new List<T>();
		}

		/// <summary>
		/// Applies the item changes of transactions run on the server to the cached items.
		/// </summary>
		public void UpdateUserCache(ItemTxResponse.TxOutputDTO txOutput)
		{
			// With no output list nothing changes, not even the clock offset.
			if (txOutput == null || txOutput.txInstanceOutputs == null)
			{
				return;
			}
			foreach (ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO output in txOutput.txInstanceOutputs)
			{
				if (output == null)
				{
					continue;
				}
				if (output.itemDeltas != null)
				{
					foreach (ItemDelta delta in output.itemDeltas)
					{
						// Deltas apply in order, so later ones see the effect of earlier ones on
						// the same instance.
						ApplyDelta(delta);
					}
				}
				if (output.delayedParams != null)
				{
					foreach (ItemTxParamDelayedDTO delayed in output.delayedParams)
					{
						// Removing by id before adding keeps one entry per id, with the newest
						// last.
						userItemTxParamDelayedCache.RemoveAll(d => d.id == delayed.id);
						userItemTxParamDelayedCache.Add(delayed);
					}
				}
			}
			if (txOutput.serverTime.HasValue)
			{
				serverTimeDiff = (DateTime.UtcNow - txOutput.serverTime.Value.ToUniversalTime()).TotalSeconds;
			}
			// The rebuild comes before saving so the lookups match the changed instances. Delayed
			// params are kept in memory only here.
			BuildLookupTables();
			SaveItemInstances();
		}

		public void UpdateUserCache(ItemTxResponse response)
		{
			if (response != null)
			{
				UpdateUserCache(response.txOutput);
			}
		}

		/// <summary>
		/// A full instance in the delta wins: if destroyed it is removed, otherwise it replaces the
		/// cached one. Without a full instance, the quantity and level deltas are added to the
		/// cached instance.
		/// </summary>
		private void ApplyDelta(ItemDelta delta)
		{
			if (delta == null)
			{
				return;
			}
			if (delta.itemInstance != null)
			{
				if (delta.itemInstance.isDestroyed)
				{
					userItemInstanceCache.Remove(delta.itemInstance.id);
				}
				else
				{
					userItemInstanceCache[delta.itemInstance.id] = delta.itemInstance;
				}
				return;
			}
			ItemInstanceDTO instance;
			if (userItemInstanceCache.TryGetValue(delta.itemInstance_id, out instance))
			{
				instance.quantity += delta.quantityDelta;
				instance.level += delta.levelDelta;
				// An instance is removed only when a negative delta brings it to zero or below.
				// Quantity 3 with delta -3 leaves 0 and drops it, while a zero delta on a
				// zero-quantity item keeps it.
				if (instance.quantity <= 0 && delta.quantityDelta < 0)
				{
					userItemInstanceCache.Remove(instance.id);
				}
			}
			else if (delta.quantityDelta > 0)
			{
				// An unknown id becomes a new instance only for a positive quantity delta,
				// starting at the delta's quantity and level. An unknown id with a zero or
				// negative delta is ignored.
				userItemInstanceCache[delta.itemInstance_id] = new ItemInstanceDTO
				{
					id = delta.itemInstance_id,
					itemDef_id = delta.itemDef_id,
					itemSlot_id = delta.itemSlot_id,
					itemSlotSequence = delta.itemSlotSequence,
					quantity = delta.quantityDelta,
					level = delta.levelDelta
				};
			}
		}

		/// <summary>
		/// Writes every cached instance, overwriting the stored table that the next start reads
		/// back when the server omits instances.
		/// </summary>
		private void SaveItemInstances()
		{
			if (_persistentCache != null)
			{
				_persistentCache.SaveObjectArray(ItemTxClientCacheKeys.ITEMINSTANCE, userItemInstanceCache.Values.ToArray());
			}
		}

		/// <summary>
		/// Removes only the stored copy; the instances in memory stay.
		/// </summary>
		public void DeleteItemInstancesFromDisk()
		{
			if (_persistentCache != null)
			{
				_persistentCache.DeleteEntry(ItemTxClientCacheKeys.ITEMINSTANCE);
			}
		}

		/// <summary>
		/// Must run after any change to _itemTxs or userItemInstanceCache. Every index is rebuilt
		/// into new dictionaries rather than patched.
		/// </summary>
		public void BuildLookupTables()
		{
			_itemDefsById = new Dictionary<long, ItemDefDTO>();
			foreach (ItemDefDTO def in _itemTxs.itemDefs)
			{
				_itemDefsById[def.id] = def;
			}
			_tagsByItemDefId = new Dictionary<long, List<ItemDef_itemDefTagDTO>>();
			foreach (ItemDef_itemDefTagDTO tag in _itemTxs.itemDef_itemDefTags)
			{
				ListOf(_tagsByItemDefId, tag.itemDef_id).Add(tag);
			}
			_paramsByItemTxId = new Dictionary<long, List<ItemTxParamDTO>>();
			foreach (ItemTxParamDTO param in _itemTxs.itemTxParams)
			{
				ListOf(_paramsByItemTxId, param.itemTx_id).Add(param);
			}
			_instancesByItemDefId = new Dictionary<long, List<ItemInstanceDTO>>();
			_instancesBySlot = new Dictionary<long, Dictionary<long, ItemInstanceDTO>>();
			foreach (ItemInstanceDTO instance in userItemInstanceCache.Values)
			{
				ListOf(_instancesByItemDefId, instance.itemDef_id).Add(instance);
				if (instance.itemSlot_id.HasValue)
				{
					Dictionary<long, ItemInstanceDTO> slot;
					if (!_instancesBySlot.TryGetValue(instance.itemSlot_id.Value, out slot))
					{
						slot = new Dictionary<long, ItemInstanceDTO>();
						_instancesBySlot[instance.itemSlot_id.Value] = slot;
					}
					slot[instance.itemSlotSequence] = instance;
				}
			}
		}

		/// <summary>
		/// Returns the key's list, creating and storing an empty one on first use.
		/// </summary>
		private static List<T> ListOf<T>(Dictionary<long, List<T>> lists, long key)
		{
			List<T> list;
			if (!lists.TryGetValue(key, out list))
			{
				list = new List<T>();
				lists[key] = list;
			}
			return list;
		}

		/// <summary>
		/// Returns the live object, not a copy. Changes to its lists reach the lookups only after
		/// BuildLookupTables.
		/// </summary>
		public ItemTxCache GetItemTxs()
		{
			return _itemTxs;
		}

		/// <summary>
		/// Null when the id is unknown.
		/// </summary>
		public ItemDefDTO GetItemDef(long itemDefId)
		{
			ItemDefDTO def;
			_itemDefsById.TryGetValue(itemDefId, out def);
			return def;
		}

		/// <summary>
		/// A known id returns the indexed list itself, so edits to it change the index. An unknown
		/// id gets a fresh empty list.
		/// </summary>
		public List<ItemDef_itemDefTagDTO> GetTagsForItemDefByItemDefId(long itemDefId)
		{
			List<ItemDef_itemDefTagDTO> tags;
			return _tagsByItemDefId.TryGetValue(itemDefId, out tags) ? tags : new List<ItemDef_itemDefTagDTO>();
		}

		public bool HasItemDefTagId(long itemDefId, long itemDefTagId)
		{
			List<ItemDef_itemDefTagDTO> tags;
			return _tagsByItemDefId.TryGetValue(itemDefId, out tags) && tags.Exists(t => t.itemDefTag_id == itemDefTagId);
		}

		public List<ItemTxParamDTO> GetItemTxParamsFromItemTxId(long itemTxId)
		{
			List<ItemTxParamDTO> parameters;
			return _paramsByItemTxId.TryGetValue(itemTxId, out parameters) ? parameters : new List<ItemTxParamDTO>();
		}

		public ItemInstanceDTO GetItemInstanceByItemId(long itemInstanceId)
		{
			ItemInstanceDTO instance;
			userItemInstanceCache.TryGetValue(itemInstanceId, out instance);
			return instance;
		}

		/// <summary>
		/// Hands back a copy the caller may change. The result says whether any instance was found.
		/// </summary>
		public bool GetItemInstancesFromItemDefId(long itemDefId, out List<ItemInstanceDTO> instances)
		{
			List<ItemInstanceDTO> found;
			instances = _instancesByItemDefId.TryGetValue(itemDefId, out found) ? new List<ItemInstanceDTO>(found) : new List<ItemInstanceDTO>();
			return instances.Count > 0;
		}

		/// <summary>
		/// Returns the first instance indexed for the definition, or null.
		/// </summary>
		public ItemInstanceDTO GetFirstItemInstanceFromItemDefId(long itemDefId)
		{
			List<ItemInstanceDTO> found;
			return _instancesByItemDefId.TryGetValue(itemDefId, out found) && found.Count > 0 ? found[0] : null;
		}

		/// <summary>
		/// Sums quantities over all instances of the definition, or returns zero when there are
		/// none.
		/// </summary>
		public int GetItemDefQuantity(long itemDefId)
		{
			List<ItemInstanceDTO> found;
			return _instancesByItemDefId.TryGetValue(itemDefId, out found) ? found.Sum(i => i.quantity) : 0;
		}

		/// <summary>
		/// Sorted by sequence. A null or unknown slot gives an empty list.
		/// </summary>
		public List<ItemInstanceDTO> GetItemInstancesFromSlotNo(long? slotId)
		{
			Dictionary<long, ItemInstanceDTO> slot;
			return slotId.HasValue && _instancesBySlot.TryGetValue(slotId.Value, out slot) ? slot.Values.OrderBy(i => i.itemSlotSequence).ToList() : new List<ItemInstanceDTO>();
		}

		public ItemInstanceDTO GetItemInstanceFromSlotSequence(long? slotId, long slotSequence)
		{
			Dictionary<long, ItemInstanceDTO> slot;
			ItemInstanceDTO instance = null;
			if (slotId.HasValue && _instancesBySlot.TryGetValue(slotId.Value, out slot))
			{
				slot.TryGetValue(slotSequence, out instance);
			}
			return instance;
		}

		/// <summary>
		/// Scans every cached instance and checks its definition's tags, so the cost grows with the
		/// number of items.
		/// </summary>
		public List<ItemInstanceDTO> GetItemInstancesByTag(long itemDefTagId)
		{
			return userItemInstanceCache.Values.Where(i => HasItemDefTagId(i.itemDef_id, itemDefTagId)).ToList();
		}

		/// <summary>
		/// The item whose level counts the extra sequences bought for a slot.
		/// </summary>
		public ItemInstanceDTO GetSlotExpansionItem(long slotId)
		{
			ItemSlotDTO slot;
			if (!userItemSlotCache.TryGetValue(slotId, out slot) || !slot.expansionItemDef_id.HasValue)
			{
				return null;
			}
			return GetFirstItemInstanceFromItemDefId(slot.expansionItemDef_id.Value);
		}

		/// <summary>
		/// The slot's base limit plus the expansion item's level: a limit of 10 with an expansion
		/// at level 2 gives 12. An unknown slot gives 0.
		/// </summary>
		public int GetExpandedSequenceLimit(long slotId)
		{
			ItemSlotDTO slot;
			if (!userItemSlotCache.TryGetValue(slotId, out slot))
			{
				return 0;
			}
			ItemInstanceDTO expansion = GetSlotExpansionItem(slotId);
			return slot.sequenceLimit + (expansion != null ? expansion.level : 0);
		}

		/// <summary>
		/// The lowest free sequence of a slot, or -1 when the slot is full (overflow allowed:
		/// the first free sequence past the limit).
		/// </summary>
		public int FindNextAvailableSequenceInSlot(long itemDefId, long slotId, bool allowOverflow)
		{
			// A limit of 0 or less means no cap, so the scan goes on until a free sequence is
			// found. For example, a limit of 3 with sequences 1 to 3 taken returns -1, or 4 when
			// overflow is allowed.
			int limit = GetExpandedSequenceLimit(slotId);
			for (int sequence = 1; ; sequence++)
			{
				if (!allowOverflow && limit > 0 && sequence > limit)
				{
					return -1;
				}
				if (GetItemInstanceFromSlotSequence(slotId, sequence) == null)
				{
					return sequence;
				}
			}
		}

		public int FindNextAvailableSequenceInSlot(long itemDefId, long? slotId, bool allowOverflow)
		{
			// No slot means no sequence, so the result is -1.
			return slotId.HasValue ? FindNextAvailableSequenceInSlot(itemDefId, slotId.Value, allowOverflow) : -1;
		}

		public List<long> FindAllAvailableSequencesInSlot(long slotId, int warnLimit, int maxLimit)
		{
			// Lists every free sequence from 1 to maxLimit. When even the lowest free one lies
			// past warnLimit, a warning is logged if a Logger is set; when none is free, nothing
			// is logged.
			List<long> free = new List<long>();
			for (long sequence = 1; sequence <= maxLimit; sequence++)
			{
				if (GetItemInstanceFromSlotSequence(slotId, sequence) == null)
				{
					free.Add(sequence);
				}
			}
			if (free.Count > 0 && free[0] > warnLimit && Logger != null)
			{
				Logger.Warn("Slot " + slotId + " is filled past sequence " + warnLimit);
			}
			return free;
		}

		/// <summary>
		/// Moves an item to a slot's sequence in the cache; with swap, an item already there takes
		/// the moved item's old place, else the move fails.
		/// </summary>
		public bool MoveToSlot(long itemInstanceId, long slotId, long slotSequence, bool swap)
		{
			ItemInstanceDTO item = GetItemInstanceByItemId(itemInstanceId);
			if (item == null)
			{
				return false;
			}
			// An item already at its own target counts as no occupant, so moving it in place
			// succeeds.
			ItemInstanceDTO occupant = GetItemInstanceFromSlotSequence(slotId, slotSequence);
			if (occupant != null && occupant != item)
			{
				if (!swap)
				{
					return false;
				}
				// The occupant takes the moved item's old slot and sequence, which may be no slot
				// at all.
				occupant.itemSlot_id = item.itemSlot_id;
				occupant.itemSlotSequence = item.itemSlotSequence;
			}
			item.itemSlot_id = slotId;
			item.itemSlotSequence = slotSequence;
			// Only memory changes here: the lookups are rebuilt, but nothing is saved or sent to
			// the server.
			BuildLookupTables();
			return true;
		}

		public ItemTxScheduleInstanceDTO GetItemTxScheduleFromItemInstance(long itemInstanceId)
		{
			// Returns the first schedule attached to the instance, or null.
			return userItemTxScheduleInstanceCache.Find(s => s.itemInstance_id == itemInstanceId);
		}

		/// <summary>
		/// What a generator has made since its schedule last ran and that is not in the user's items
		/// yet: one instance a resource its transaction gives, capped at the schedule's storage.
		/// </summary>
		public List<ItemInstanceDTO> GetResourcesGenerated(long generatorInstanceId)
		{
			List<ItemInstanceDTO> generated = new List<ItemInstanceDTO>();
			ItemTxScheduleInstanceDTO schedule = GetItemTxScheduleFromItemInstance(generatorInstanceId);
			if (schedule == null || !schedule.nextRunOn.HasValue)
			{
				return generated;
			}
			ItemTxScheduleDefDTO def = userItemTxScheduleDefCache.Find(d => d.id == schedule.itemTxScheduleDef_id);
			// Server time is device time minus serverTimeDiff.
			DateTime serverNow = DateTime.UtcNow.AddSeconds(-serverTimeDiff);
			double elapsed = (serverNow - schedule.nextRunOn.Value.ToUniversalTime()).TotalSeconds;
			// Nothing is due before nextRunOn, and a missing definition or a non-positive interval
			// yields nothing.
			if (def == null || def.intervalSeconds <= 0 || elapsed < 0)
			{
				return generated;
			}
			// Counts the run at nextRunOn plus one for each whole interval since. An interval of
			// 60 with 150 seconds past gives 1 + 2 = 3 runs.
			long runs = 1 + (long)(elapsed / def.intervalSeconds);
			foreach (ItemTxParamDTO param in GetItemTxParamsFromItemTxId(def.itemTx_id))
			{
				if (param.outChangeQuantity <= 0)
				{
					continue;
				}
				long quantity = runs * param.outChangeQuantity;
				// Capped by the room left under the storage maximum. Three runs of 5 give 15, but
				// a cap of 20 with 10 held leaves 10, and holding more than the cap gives 0.
				if (def.storageMaxCapcity.HasValue && def.storageMaxCapcity.Value >= 0)
				{
					quantity = Math.Min(quantity, Math.Max(0, def.storageMaxCapcity.Value - GetItemDefQuantity(param.in_ItemDef_id)));
				}
				if (quantity > 0)
				{
					// Carries definition, slot and quantity only, with no instance id, and is not
					// added to the cache.
					generated.Add(new ItemInstanceDTO
					{
						itemDef_id = param.in_ItemDef_id,
						itemSlot_id = param.in_ItemSlot_id,
						quantity = (int)Math.Min(quantity, int.MaxValue)
					});
				}
			}
			return generated;
		}

		/// <summary>
		/// For an item refilled over time: seconds until its next unit and the seconds each unit takes.
		/// </summary>
		public void GetTimeUntilNextResource(long itemInstanceId, out int secToNextResource, out int resourceReloadInSec)
		{
			// Both stay 0 when the item has no schedule, no definition, no positive interval or no
			// next run time.
			secToNextResource = 0;
			resourceReloadInSec = 0;
			ItemTxScheduleInstanceDTO schedule = GetItemTxScheduleFromItemInstance(itemInstanceId);
			if (schedule == null)
			{
				return;
			}
			ItemTxScheduleDefDTO def = userItemTxScheduleDefCache.Find(d => d.id == schedule.itemTxScheduleDef_id);
			if (def == null || def.intervalSeconds <= 0 || !schedule.nextRunOn.HasValue)
			{
				return;
			}
			DateTime serverNow = DateTime.UtcNow.AddSeconds(-serverTimeDiff);
			double untilRun = (schedule.nextRunOn.Value.ToUniversalTime() - serverNow).TotalSeconds;
			// Before the run, this is the whole seconds left. After it, this is the rest of the
			// current interval: an interval of 60 and 130 seconds overdue gives 60 - 10 = 50, and
			// exactly 120 seconds overdue gives 60.
			secToNextResource = untilRun > 0 ? (int)untilRun : def.intervalSeconds - (int)(-untilRun % def.intervalSeconds);
			resourceReloadInSec = def.intervalSeconds;
		}
	}
}
