// Stand-in for the game's server: the tables its item system holds, made from the game data - an item definition and
// tag for each item the data defines and for the currencies, the slots, the stamina generator's schedule by player
// level and the stamina's storage by level (the player rank data's stamina), the daily rewards' calendar, the new
// player's event calendar and the challenges the data defines.
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services.inventory;
using blackcomb.client.services.match;
using blackcomb.common.services;
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.eventRewards;
using blackcomb.common.services.inventory;
using blackcomb.common.services.missionChallenge;
using common.x.tinyjson;
using Lornetro;
using online.common.services.dailyrewards;
using online.common.services.itemtx;

namespace StandInServer
{
	public static class Catalog
	{
		public const int StaminaSeconds = 300;
		public const int SlotSequenceLimit = 50;
		const long StaminaItemTx = 1;
		// The arena tickets' generator: one ticket an hour, up to a new player's five.
		const long TicketItemTx = 2;
		public const long TicketScheduleDef = 1000;
		public const int TicketSeconds = 3600, TicketMax = 5;

		// The meta keys of the item rules' roll sequences, as the client's rules read them.
		public const string PowerUpRollKey = "01f48a8b-26a8-4ab5-8fe8-9f11deb408ed";
		public const string SellRollKey = "57da9dac-e932-4c88-ac11-1dc0b2b37086";
		public const string GachaRollKey = "d459bcea-128f-4b24-abfb-37ce29ec2629";

		// The item tag of each data type the client tells apart by tag (BlackcombItemTxClient.GetDataTypeFromId); a character
		// also holds the Eddie tag that it reads.
		static readonly Dictionary<SimDataTypes, long> tags = new Dictionary<SimDataTypes, long>
		{
			{ SimDataTypes.Characters, TagId.CHARACTER }, { SimDataTypes.Talisman, TagId.TALISMAN }, { SimDataTypes.Runes, TagId.RUNE },
			{ SimDataTypes.Souls, TagId.SOUL }, { SimDataTypes.Echoes, TagId.ECHO }, { SimDataTypes.Keys, BlackcombItemTxClient.ItemTagType.KEY },
			{ SimDataTypes.Modifier, BlackcombItemTxClient.ItemTagType.MODIFIER }, { SimDataTypes.Fragments, TagId.FRAGMENT }, { SimDataTypes.Costumes, 0 },
		};

		// The currencies and their generators, with their place in the resources slot (as the client credits loot there).
		static readonly long[][] currencies =
		{
			new long[] { ItemDefIds.STAMINA, 1 }, new long[] { ItemDefIds.GOLD, 2 }, new long[] { ItemDefIds.PREMIUM, 3 }, new long[] { ItemDefIds.SOCIAL, 4 },
			new long[] { ItemDefIds.ASYNCPVPTICKET, 5 }, new long[] { ItemDefIds.ASYNCPVPCOIN, 6 },
			new long[] { ItemDefIds.STAMINA_GENERATOR, 1 }, new long[] { ItemDefIds.ASYNCPVPTICKET_GENERATOR, 2 },
		};

		// The slot expansion item of each slot that can be expanded.
		static readonly Dictionary<long, long> expansions = new Dictionary<long, long>
		{
			{ SlotId.CHARACTERS, ItemDefIds.SLOT_EXPANSION_CHARACTERS }, { SlotId.TALISMAN_INVENTORY, ItemDefIds.SLOT_EXPANSION_TALISMAN },
		};

		static bool InRange(long itemDefId, int baseValue)
		{
			return itemDefId >= baseValue && itemDefId < baseValue + SimDataDefinition.idSpan;
		}

		public static bool IsStackable(long itemDefId)
		{
			return !InRange(itemDefId, SimDataDefinition.characterBaseValue) && !InRange(itemDefId, SimDataDefinition.talismanBaseValue)
				&& !InRange(itemDefId, SimDataDefinition.costumesBaseValue) && !expansions.ContainsValue(itemDefId);
		}

		public static long DefaultSlot(long itemDefId)
		{
			long slot;
			if (SlotId.TryGetDefaultSlot(itemDefId, out slot))
			{
				return slot;
			}
			if (InRange(itemDefId, SimDataDefinition.costumesBaseValue))
			{
				return SlotId.COSTUME_INVENTORY;
			}
			if (expansions.ContainsValue(itemDefId))
			{
				return SlotId.EXPANSION_SLOT;
			}
			return itemDefId == ItemDefIds.STAMINA_GENERATOR || itemDefId == ItemDefIds.ASYNCPVPTICKET_GENERATOR ? SlotId.GENERATORS : SlotId.RESOURCES;
		}

		// A currency's sequence in its slot, else 0 (the first free one).
		public static long CurrencySequence(long itemDefId)
		{
			long[] currency = currencies.FirstOrDefault(c => c[0] == itemDefId);
			return currency != null ? currency[1] : 0;
		}

		// A new item's meta: its roll sequences at 0, for characters and talismans no experience yet, and for characters
		// each ability at level 1 (none for currencies).
		public static string NewMeta(long itemDefId)
		{
			if (DefaultSlot(itemDefId) == SlotId.RESOURCES || DefaultSlot(itemDefId) == SlotId.GENERATORS || DefaultSlot(itemDefId) == SlotId.EXPANSION_SLOT)
			{
				return null;
			}
			Dictionary<string, string> meta = new Dictionary<string, string> { { PowerUpRollKey, "0" }, { SellRollKey, "0" }, { GachaRollKey, "0" } };
			if (!IsStackable(itemDefId))
			{
				meta[ExperienceMetaTags.LEVEL_META_CLAZZ] = ExperienceMetaTags.LEVEL_META_KEY;
			}
			for (SimAbilityIndex ability = 0; InRange(itemDefId, SimDataDefinition.characterBaseValue) && ability < SimAbilityIndex.ABILITY_MAX; ability++)
			{
				meta[MetaKeys.GetAbilityMetaKey(ability)] = MetaKeys.GetAbilityLevelString(1);
			}
			return JSON.Dump(meta, EncodeOptions.NoTypeHints);
		}

		public static StartItemTxSystemResponse ItemTxStart(SimDataManager data)
		{
			List<ItemDefDTO> defs = currencies.Select(c => new ItemDefDTO { id = c[0], isStackable = true, maxQuantity = int.MaxValue }).ToList();
			List<ItemDef_itemDefTagDTO> defTags = currencies.Select(c => new ItemDef_itemDefTagDTO { id = c[0], itemDef_id = c[0], itemDefTag_id = TagId.LOOT_CURRENCY }).ToList();
			List<ItemSlotDTO> slots = new List<ItemSlotDTO>();
			foreach (long slot in typeof(SlotId).GetFields().Where(f => f.IsLiteral).Select(f => (long)f.GetRawConstantValue()).Distinct())
			{
				long expansion;
				bool expands = expansions.TryGetValue(slot, out expansion);
				slots.Add(new ItemSlotDTO { id = slot, slotType = slot, sequenceLimit = expands ? SlotSequenceLimit : 0, expansionItemDef_id = expands ? expansion : (long?)null });
			}
			List<ItemTxScheduleDefDTO> schedules = new List<ItemTxScheduleDefDTO>();
			List<ItemTxDTO> txs = new List<ItemTxDTO> { new ItemTxDTO { id = StaminaItemTx, name = "stamina" }, new ItemTxDTO { id = TicketItemTx, name = "arena ticket" } };
			List<ItemTxParamDTO> txParams = new List<ItemTxParamDTO> { new ItemTxParamDTO { id = StaminaItemTx, itemTx_id = StaminaItemTx, in_ItemDef_id = ItemDefIds.STAMINA, in_ItemSlot_id = SlotId.RESOURCES, outChangeQuantity = GlobalVars.StaminaValue },
				new ItemTxParamDTO { id = TicketItemTx, itemTx_id = TicketItemTx, in_ItemDef_id = ItemDefIds.ASYNCPVPTICKET, in_ItemSlot_id = SlotId.RESOURCES, outChangeQuantity = 1 } };
			schedules.Add(new ItemTxScheduleDefDTO { id = TicketScheduleDef, itemDef_id = ItemDefIds.ASYNCPVPTICKET_GENERATOR, itemTx_id = TicketItemTx, level = 1, intervalSeconds = TicketSeconds, maxQuantity = TicketMax, storageMaxCapcity = TicketMax, version = 1 });
			if (data != null)
			{
				foreach (KeyValuePair<SimDataTypes, long> tag in tags)
				{
					foreach (SimItemDefinition item in data.GetAllTunableObjectsOfType(tag.Key, true).Values.OfType<SimItemDefinition>())
					{
						bool stackable = IsStackable(item.id);
						defs.Add(new ItemDefDTO { id = item.id, name = item.name, isStackable = stackable, maxQuantity = stackable ? int.MaxValue : 1, isSlotRequired = !stackable, maxLevel = item.MaxLevel });
						if (tag.Value != 0)
						{
							defTags.Add(new ItemDef_itemDefTagDTO { id = defTags.Count + 1, itemDef_id = item.id, itemDefTag_id = tag.Value });
						}
						if (tag.Key == SimDataTypes.Characters)
						{
							defTags.Add(new ItemDef_itemDefTagDTO { id = defTags.Count + 1, itemDef_id = item.id, itemDefTag_id = ItemDefTags.EDDIE });
						}
					}
				}
				foreach (KeyValuePair<long, long> expansion in expansions)
				{
					List<SimSlotExpansionDefinition> steps;
					int top = data.SlotExpansionIndex != null && data.SlotExpansionIndex.TryGetValue(expansion.Key, out steps) && steps.Count > 0 ? steps.Max(s => s.limitExpansion) : 0;
					defs.Add(new ItemDefDTO { id = expansion.Value, maxQuantity = 1, maxLevel = top });
				}
				SimTunableObject stamina;
				if (data.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData).TryGetValue(PlayerRankDataIndexes.Stamina, out stamina))
				{
					int[] perLevel = ((SimGrowthCurveDefinition)stamina).Data;
					for (int level = 1; level <= perLevel.Length; level++)
					{
						schedules.Add(new ItemTxScheduleDefDTO { id = level, itemDef_id = ItemDefIds.STAMINA_GENERATOR, itemTx_id = StaminaItemTx, level = level, intervalSeconds = StaminaSeconds, maxQuantity = perLevel[level - 1], storageMaxCapcity = perLevel[level - 1], version = 1 });
						// The client looks the player's stamina storage up by the stamina item too (InventoryTools).
						schedules.Add(new ItemTxScheduleDefDTO { id = perLevel.Length + level, itemDef_id = ItemDefIds.STAMINA, itemTx_id = StaminaItemTx, level = level, intervalSeconds = StaminaSeconds, maxQuantity = perLevel[level - 1], storageMaxCapcity = perLevel[level - 1], version = 1 });
					}
				}
			}
			txs.AddRange(GameServer.StoreItemTxDtos());
			txParams.AddRange(GameServer.StoreItemTxParams());
			foreach (DRSequenceDTO day in DailyRewardDays())
			{
				long[] reward = DailyRewards[day.streakSequence - 1];
				txs.Add(new ItemTxDTO { id = day.reward_itemTx_id.Value, name = "daily reward " + day.streakSequence });
				txParams.Add(new ItemTxParamDTO { id = day.reward_itemTx_id.Value, itemTx_id = day.reward_itemTx_id.Value, in_ItemDef_id = reward[0], outChangeQuantity = (int)reward[1] });
			}
			foreach (KeyValuePair<long, int> reward in PeriodRewardCoins)
			{
				txs.Add(new ItemTxDTO { id = reward.Key, name = "pvp period reward" });
				txParams.Add(new ItemTxParamDTO { id = reward.Key, itemTx_id = reward.Key, in_ItemDef_id = ItemDefIds.ASYNCPVPCOIN, outChangeQuantity = reward.Value });
			}
			return new StartItemTxSystemResponse
			{
				itemDefs = defs.ToArray(),
				itemDefTags = tags.Values.Concat(new[] { TagId.LOOT_CURRENCY, ItemDefTags.EDDIE }).Where(t => t != 0).Distinct().Select(t => new ItemDefTagDTO { id = t, name = t.ToString() }).ToArray(),
				itemDef_itemDefTags = defTags.ToArray(),
				itemSlots = slots.ToArray(),
				itemTxs = txs.ToArray(),
				itemTxParams = txParams.ToArray(),
				itemTxScheduleDefs = schedules.ToArray(),
				txHash = new Dictionary<string, string>()
			};
		}

		// The daily rewards' calendar (policy "default"): the reward of each day of a login streak, item definition and quantity.
		public static readonly long[][] DailyRewards =
		{
			new long[] { ItemDefIds.GOLD, 100 }, new long[] { ItemDefIds.GOLD, 200 }, new long[] { ItemDefIds.STAMINA, 10 }, new long[] { ItemDefIds.GOLD, 300 },
			new long[] { ItemDefIds.PREMIUM, 5 }, new long[] { ItemDefIds.GOLD, 500 }, new long[] { ItemDefIds.PREMIUM, 20 },
		};
		public const long DailyRewardPolicy = 1;

		// The PvP divisions' period rewards: the arena coins of each reward transaction the period reward data names.
		public static readonly Dictionary<long, int> PeriodRewardCoins = new Dictionary<long, int> { { 5001, 100 }, { 5002, 250 } };

		public static IEnumerable<DRSequenceDTO> DailyRewardDays()
		{
			return DailyRewards.Select((reward, day) => new DRSequenceDTO { id = day + 1, policy_id = DailyRewardPolicy, streakSequence = day + 1, rewardNumber = 1, version = 1, reward_itemTx_id = 100 + day + 1 });
		}

		public static DRCacheUpdateData DailyRewardCalendar()
		{
			return new DRCacheUpdateData
			{
				policies = new[] { new DRPolicyDTO { id = DailyRewardPolicy, name = "default", maxStreak = DailyRewards.Length } },
				friendBonuses = new online.common.services.rewardtable.DRFriendBonusDTO[0],
				dayOfWeekData = new DRDayOfWeekDTO[0],
				sequenceData = DailyRewardDays().ToArray(),
				rewardTableEntries = new online.common.services.rewardtable.RewardTableEntryDTO[0]
			};
		}

		// The new player's event calendar: one reward a day for a week, the last a character (the calendar screen shows the
		// final reward's stars): item definition id and quantity.
		public static readonly long[][] NewPlayerRewards =
		{
			new long[] { ItemDefIds.GOLD, 100 }, new long[] { ItemDefIds.STAMINA, 10 }, new long[] { ItemDefIds.GOLD, 300 }, new long[] { ItemDefIds.PREMIUM, 10 },
			new long[] { 120000001, 1 }, new long[] { ItemDefIds.PREMIUM, 20 }, new long[] { 30000005, 1 },
		};

		public static IEnumerable<BlackcombEventRewardDto> NewPlayerCalendar()
		{
			return NewPlayerRewards.Select((reward, day) => new BlackcombEventRewardDto
			{
				id = day + 1, name = "newplayer", version = 1, sequence = day + 1, selection = 0, txProgramFormatVersion = 1,
				txProgram = JSON.Dump(new List<TxProgramParam> { new TxProgramParam { ItemDefId = reward[0], Quantity = reward[1] } }, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties),
				title = day == NewPlayerRewards.Length - 1 ? "EVENT_NEW_PLAYER_REWARD_TITLE" : "EVENT_NEW_PLAYER_DAY_TITLE", description = "EVENT_NEW_PLAYER_REWARD_DESC", highlightCountdown = "EVENT_NEW_PLAYER_COUNTDOWN",
				toEarnDescription = "EVENT_NEW_PLAYER_TO_EARN",
				meta = "{}", imagePaths = "{}", popupIcons = "{}"
			});
		}

		// The challenges the data defines, open and at no progress: today's daily challenges, the missions, the achievements.
		public static FetchChallengeResponse Challenges(SimDataManager data)
		{
			long endOfDay = (long)(DateTime.UtcNow.Date.AddDays(1) - new DateTime(1970, 1, 1)).TotalSeconds;
			Func<SimDataTypes, IEnumerable<SimTunableObject>> defs = type => data == null ? Enumerable.Empty<SimTunableObject>() : data.GetAllTunableObjectsOfType(type).Values;
			return new FetchChallengeResponse
			{
				DailyChallenges = defs(SimDataTypes.DailyChallenges).Cast<SimDailyChallengesDefinition>()
					.Select(c => new DailyChallengeDto { Id = c.id, Challenge = JSON.Dump(c, EncodeOptions.NoTypeHints), Progress = "0", Rewards = c.reward, EndDate = endOfDay, Status = DailyChallengeStatus.OPEN }).ToArray(),
				MissionChallenges = defs(SimDataTypes.MissionChallenge).Cast<SimMissionChallengesDefinition>()
					.Select(c => new MissionChallengeDto { Id = c.id, Challenge = JSON.Dump(c, EncodeOptions.NoTypeHints), Progress = "0", Rewards = c.reward, Status = MissionStatus.OPEN }).ToArray(),
				AchievementChallenges = defs(SimDataTypes.AchievementChallenge).Cast<SimAchievementChallengeDefinition>()
					.Select(c => new AchievementChallengeDto { Id = c.id, Challenge = JSON.Dump(c, EncodeOptions.NoTypeHints), Progress = "0", Rewards = c.reward, Status = AchievementStatus.OPEN }).ToArray(),
			};
		}
	}
}
