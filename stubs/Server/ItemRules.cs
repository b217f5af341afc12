// Stand-in for the game's server: the game's own item rules - its client's BlackcombItemTxClient and ItemTxClient, run
// on the server's copy of the player's items and player - replay what the client did; what they change is kept,
// answered as item deltas (with the new instances' ids given here) and logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using blackcomb.client;
using blackcomb.client.services.challenges;
using blackcomb.client.services.inventory;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.versioning;
using common.x.tinyjson;
using common.x.tinyjson.types;
using Lornetro;
using online.client.services.itemtx;
using online.common.services.itemtx;
using online.common.services.itemtx.client;

namespace StandInServer
{
	public sealed class ItemRules
	{
		public readonly ItemTxClient Items = new ItemTxClient(null, null, null);
		public readonly BlackcombPlayerClient PlayerClient = new BlackcombPlayerClient(null);
		public readonly BlackcombItemTxClient Client;
		public readonly IDataVersionProvider Versions = new BlackDataVersionProvider(string.Empty);
		private readonly PlayerState player;
		private readonly Dictionary<long, ItemInstanceDTO> before;

		public ItemRules(PlayerState player)
		{
			this.player = player;
			Items.CacheItemTxData(player.ItemTxStart());
			before = player.Items.ToDictionary(i => i.id, i => i.Clone());
			PlayerClient.Update(player.PlayerDto());
			BlackcombInGameNotificationsClient notifications = new BlackcombInGameNotificationsClient(Items);
			Client = new BlackcombItemTxClient(null, Items, PlayerClient, notifications, new ChallengesClient(null, Items, notifications))
			{
				SimDataManager = player.Data,
				OnPlayerLevelUp = (level, previous) => { }
			};
			Client.BeginInventoryManagement();
		}

		private object Invoke(string name, params object[] args)
		{
			return typeof(BlackcombItemTxClient).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(Client, args);
		}

		// The loot's items and currencies credited as the client credits a loot (AwardItemsFromLoot).
		public void Award(LootTableEvaluatorOutput loot)
		{
			Invoke("AwardItemsFromLoot", loot);
		}

		// Player experience, with the level-ups it brings, as the client's AwardPlayerXp gives it.
		public void AwardPlayerXp(long xp)
		{
			Invoke("AwardPlayerXp", xp);
		}

		// Replays one inventory command by the client's method that made it: null, or the result code of its failure.
		public string Replay(ItemTxCommandDTO command)
		{
			Variant data = JSON.Load(command.Data);
			try
			{
				bool done;
				switch (command.Type)
				{
					case "PowerUp":
						ItemTxCommandPowerUp powerUp = data.Make<ItemTxCommandPowerUp>();
						ItemInstanceDTO item = Items.GetItemInstanceByItemId(powerUp.InstanceId);
						SimItemUpgradeableDefinition def = item == null ? null : player.Data.GetSimItemUpgradeableDefinition((int)item.itemDef_id);
						if (def == null || item.itemDef_id != powerUp.ItemDefId || MetaHelper.ReadMetaValue(MetaHelper.GetMetaMap(item), Catalog.PowerUpRollKey) != powerUp.RollSequence.ToString())
						{
							return ItemTxResultCodes.FAILED_BAD_DATA;
						}
						done = def is SimCharacterDefinition
							? Client.PowerUpCharacter(item.id, def.starLevel, powerUp.Items ?? new ItemTxCommandPowerUp.ItemReference[0], new Dictionary<SimAbilityIndex, int>(), Versions)
							: Client.PowerUpTalisman(item.id, def.starLevel, powerUp.Items ?? new ItemTxCommandPowerUp.ItemReference[0], Versions);
						break;
					case "EvolveItem":
						ItemTxCommandEvolveItem evolve = data.Make<ItemTxCommandEvolveItem>();
						ItemInstanceDTO evolved = Items.GetItemInstanceByItemId(evolve.ItemInstanceId);
						if (evolved == null || evolved.itemDef_id != evolve.ItemDefId)
						{
							return ItemTxResultCodes.FAILED_BAD_DATA;
						}
						done = Client.EvolveItem(evolve.ItemInstanceId, out evolved);
						break;
					case "SellItem":
						ItemTxCommandSellItem sell = data.Make<ItemTxCommandSellItem>();
						ItemInstanceDTO sold = Items.GetItemInstanceByItemId(sell.ItemInstanceId);
						if (sold == null || sold.itemDef_id != sell.ItemDefId || sold.quantity < sell.Quantity)
						{
							return ItemTxResultCodes.FAILED_INV__NO_ITEMS;
						}
						done = Client.SellItem(sell.ItemInstanceId, sell.Quantity, Versions);
						break;
					case "LockItem":
						ItemTxCommandLockItem lockItem = data.Make<ItemTxCommandLockItem>();
						done = Client.LockCharacter(lockItem.ItemInstanceId, lockItem.IsLocked);
						break;
					case "ExpandSlot":
						ItemTxCommandExpandSlot expand = data.Make<ItemTxCommandExpandSlot>();
						ItemInstanceDTO expansion = Items.GetSlotExpansionItem(expand.SlotId);
						if (expansion == null || expansion.id != expand.ExpansionItemInstanceId || Client.GetAddedSlotExpansionLimit(expand.SlotId) != expand.CurrentExpansionLimit
							|| Client.GetNextSlotExpansionDef(expand.SlotId) == null)
						{
							return ItemTxResultCodes.FAILED_BAD_DATA;
						}
						done = Client.ExpandSlot(expand.SlotId, expand.PayItemDefId);
						break;
					case "MoveItemToSlotAndSequence":
						ItemTxCommandMoveItemToSlotAndSequence move = data.Make<ItemTxCommandMoveItemToSlotAndSequence>();
						done = Items.MoveToSlot(move.ItemInstanceId, move.SlotId, move.SlotSequence, true);
						break;
					case "MergeStack":
						ItemTxCommandMergeStack merge = data.Make<ItemTxCommandMergeStack>();
						ItemInstanceDTO from = Items.GetItemInstanceByItemId(merge.takeFromItemInstanceId), to = Items.GetItemInstanceByItemId(merge.addToItemInstanceId);
						done = from != null && to != null && from.itemDef_id == to.itemDef_id && Client.Debit(from, merge.quantityToMove) && Client.Credit(to, merge.quantityToMove);
						if (done && from.quantity <= 0)
						{
							Items.userItemInstanceCache.Remove(from.id);
						}
						break;
					case "SetRepChar":
						ItemTxCommandSetRepChar rep = data.Make<ItemTxCommandSetRepChar>();
						done = Items.GetItemInstanceFromSlotSequence(SlotId.CHARACTERS, rep.repCharacterSequence) != null;
						PlayerClient.Player.repCharacterSequence = done ? rep.repCharacterSequence : PlayerClient.Player.repCharacterSequence;
						break;
					case "ProductPurchase":
						string refused = GameServer.BuyProduct(this, data.Make<ItemTxCommandRefilStamina>());
						if (refused != null)
						{
							return refused;
						}
						done = true;
						break;
					default:
						return ItemTxResultCodes.FAILED_BAD_DATA;
				}
				Items.BuildLookupTables();
				return done ? null : ItemTxResultCodes.FAILED_INV__NO_ITEMS;
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + command.Type + ": " + e.Message);
				return ItemTxResultCodes.FAILED_BAD_DATA;
			}
		}

		// Keeps what the rules changed and answers each change as an item delta; a new instance gets its id here.
		public ItemTxResponse.TxOutputDTO Commit()
		{
			List<ItemDelta> deltas = new List<ItemDelta>();
			List<ItemInstanceDTO> kept = new List<ItemInstanceDTO>();
			foreach (ItemInstanceDTO item in Items.userItemInstanceCache.Values)
			{
				ItemInstanceDTO old;
				if (!before.TryGetValue(item.id, out old))
				{
					item.id = player.NewItemId();
					item.user_id = long.Parse(player.UserId);
					item.createdOn = DateTime.UtcNow;
					item.level = Math.Max(item.level, item.itemSlot_id == SlotId.EXPANSION_SLOT ? 0 : 1);
				}
				// A currency's stack stays, empty, as the client's rules credit a currency only to its stack; other items go.
				bool currency = Catalog.CurrencySequence(item.itemDef_id) != 0;
				item.isDestroyed = item.quantity <= 0 && !currency;
				if (old == null && item.meta == null)
				{
					item.meta = Catalog.NewMeta(item.itemDef_id);
				}
				if (!item.isDestroyed)
				{
					kept.Add(item);
				}
				if (old == null || old.quantity != item.quantity || old.level != item.level || old.meta != item.meta || old.itemDef_id != item.itemDef_id
					|| old.itemSlot_id != item.itemSlot_id || old.itemSlotSequence != item.itemSlotSequence)
				{
					deltas.Add(Delta(old, item));
				}
			}
			foreach (ItemInstanceDTO old in before.Values.Where(i => !Items.userItemInstanceCache.ContainsKey(i.id)))
			{
				ItemInstanceDTO gone = old.Clone();
				gone.quantity = 0;
				gone.isDestroyed = true;
				deltas.Add(Delta(old, gone));
			}
			player.Items.Clear();
			player.Items.AddRange(kept.Select(i => i.Clone()));
			player.Schedules.Clear();
			player.Schedules.AddRange(Items.userItemTxScheduleInstanceCache.Select(s => s.Clone()));
			player.Update(PlayerClient.Player);
			foreach (ItemDelta delta in deltas)
			{
				Console.WriteLine("[server] item " + delta.itemInstance_id + " (" + delta.itemDef_id + "): quantity " + delta.itemInstance.quantity + ", level " + delta.itemInstance.level
					+ ", slot " + delta.itemInstance.itemSlot_id + " #" + delta.itemInstance.itemSlotSequence);
			}
			return PlayerState.TxOutput(deltas);
		}

		private static ItemDelta Delta(ItemInstanceDTO old, ItemInstanceDTO now)
		{
			return new ItemDelta
			{
				itemInstance_id = now.id, itemDef_id = now.itemDef_id, itemSlot_id = now.itemSlot_id, itemSlotSequence = now.itemSlotSequence,
				quantityDelta = now.quantity - (old != null ? old.quantity : 0), levelDelta = now.level - (old != null ? old.level : 0), itemInstance = now.Clone()
			};
		}
	}
}
