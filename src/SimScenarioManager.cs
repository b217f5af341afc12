/*
 * Builds SimScenarioData for a battle from data-manager tunables: a single-player quest, a live
 * multiplayer match or an asynchronous one. Each Generate method creates the scenario and calls
 * ScenarioPlayerInit once per human side, which appends a challenger with one formation built from
 * the party's eddies and allies. Quest battles then append an AI challenger through
 * ScenarioVersusInit, with one formation per quest battle. Talisman lists and ability levels come
 * from TalismanIdToDefinitionList, BuildTalismanSet and BuildAbilitySet. The call order fixes each
 * challenger's index in challengerList, which GetPlayerChallengerDef reads by.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using blackcomb.common.services.players;
using blackcomb.common.versioning;
using TalviNia;

public class SimScenarioManager 
{
	private SimDataManager dataManager;
	
	public SimScenarioManager(SimDataManager dataManager)
	{
		this.dataManager = dataManager;
	}

	/// <summary>
	/// Appends the challenger before filling it, so sides land in challengerList in call order.
	/// Only Team1 takes its kill loot version from the provider; other sides keep version 1.
	/// </summary>
	void ScenarioPlayerInit(SimScenarioData data, PlayerPartyRecord player, FactionType faction, ControlType control, IDataVersionProvider dataVersionProvider)
	{
		Lornetro.SimScenarioData.PlayerChallengerDef playerDef = new Lornetro.SimScenarioData.PlayerChallengerDef();
		data.challengerList.Add(playerDef);
		playerDef.faction = faction;
		playerDef.controlType = control;
		playerDef.battleFormationList.Add(new Lornetro.SimScenarioData.BattleFormationDef());

		if (playerDef.faction == FactionType.Team1 && dataVersionProvider != null)
		{
			int version = dataVersionProvider.GetVersionForData(DataType.KILL_LOOT_TABLES);
			playerDef.KillLootVersion = version;
		}
		
		// non-existent player is used for quests that have no player, just the A.I.
		if(player != null)
		{
			// A null player leaves the challenger at level 1 with one empty formation.
			playerDef.playerLevel = (int)player.playerLevel;
			
			// HQ Line
			Lornetro.SimBattleLineDefinition battleLine = new Lornetro.SimBattleLineDefinition();
			
			// Every eddie and ally shares this one default battle line, so all of them get its
			// default attack order, locator position, flags and id.
			foreach (EddieBattleCharacter eddieBattleCharacter in player.assignedEddies)
			{
				// Null party slots are skipped, so formation order follows the non-null entries
				// only.
				if (eddieBattleCharacter == null)
				{
					continue;
				}
		
				SimCharacterDefinition baseCharaDef	       = this.dataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)eddieBattleCharacter.characterDefId) as SimCharacterDefinition;
				SimCharacterDefinition characterDefinition = new SimCharacterDefinition(baseCharaDef, (int)eddieBattleCharacter.level, eddieBattleCharacter.abilityLevels);
				List<SimTalismanDefinition> talismanDefList = this.TalismanIdToDefinitionList (eddieBattleCharacter.talismanDefInfos);
				SimAIArchitypeDefinition aiArchetype       = characterDefinition.AiArchetypeDefinition;
				
				// Eddies keep their time period and costume parts; the allies below are built as
				// plain BattleCharacterDef without costume parts.
				Lornetro.SimScenarioData.EddieBattleCharacterDef eddieDef = new Lornetro.SimScenarioData.EddieBattleCharacterDef(eddieBattleCharacter.timePeriod, characterDefinition, talismanDefList, aiArchetype, battleLine, eddieBattleCharacter.costumePartIds);		
		
				playerDef.battleFormationList[0].eddieDefList.Add(eddieDef);		
			}
			
			foreach (BattleCharacter battleCharacter in player.assignedAllies)
			{
				if (battleCharacter == null)
				{
					continue;
				}
				SimCharacterDefinition baseCharaDef		   = this.dataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)battleCharacter.characterDefId) as SimCharacterDefinition;
				SimCharacterDefinition characterDefinition = new SimCharacterDefinition(baseCharaDef, (int)battleCharacter.level, battleCharacter.abilityLevels);
				List<SimTalismanDefinition> talismanDefList = this.TalismanIdToDefinitionList (battleCharacter.talismanDefInfos);
				SimAIArchitypeDefinition aiArchetype       = characterDefinition.AiArchetypeDefinition;
				
				Lornetro.SimScenarioData.BattleCharacterDef characterDef = new Lornetro.SimScenarioData.BattleCharacterDef(characterDefinition, talismanDefList, aiArchetype, battleLine);
				
				playerDef.battleFormationList[0].characterDefList.Add(characterDef);
			}
		}
	}
	
	/// <summary>
	/// Returns an empty list, not null, for a null array. Null entries and ids of 0 or below are
	/// skipped, and each kept talisman is rebuilt at its recorded level.
	/// </summary>
	List<SimTalismanDefinition> TalismanIdToDefinitionList(TalismanDefInfo[] talismanInfos)
	{
		List<SimTalismanDefinition> list = new List<Lornetro.SimTalismanDefinition>();
		if (talismanInfos != null)
		{
			foreach (TalismanDefInfo info in talismanInfos)
			{
				if (info != null && info.talismanDefId > 0)
				{
					SimTalismanDefinition baseDef = this.dataManager.GetTunableObjectOfType(SimDataTypes.Talisman, (int)info.talismanDefId) as SimTalismanDefinition;
					baseDef = new SimTalismanDefinition(baseDef, info.talismanDefLevel);
					if (baseDef != null)
					{
						list.Add(baseDef);
					}
				}
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// UNSPECIFIED gives null, and an id missing from the ability level sets logs an error and also
	/// gives null. Otherwise the array holds one level per SimAbilityIndex below ABILITY_MAX, read
	/// through GetLevelForIndex.
	/// </summary>
	int[] BuildAbilitySet(int setId)
	{
		if (setId == (int)SimAbilityLevelSet.UNSPECIFIED) 
			return null;
	
		Dictionary<int, SimTunableObject> allDefs = dataManager.GetAllTunableObjectsOfType(SimDataTypes.AbilityLevelSets);
		SimTunableObject set = null;
		if (!allDefs.TryGetValue(setId, out set))
		{
			GARLETORDebug.LogError(string.Format("Ability set {0} could not be found. Please define it in the Database", setId));
			return null;
		}
		
		SimAbilitySetDefinition setDef = set as SimAbilitySetDefinition;
		int[] combatLevels = new int[(int)SimAbilityIndex.ABILITY_MAX];
		
		for (int i = 0; i < (int)SimAbilityIndex.ABILITY_MAX; ++i)
		{
			combatLevels[i] = setDef.GetLevelForIndex((SimAbilityIndex)i);
		}
		
		return combatLevels;
	}
	
	/// <summary>
	/// A set id of 0 means no talismans. Unlike BuildAbilitySet, an unknown set id or slot talisman
	/// id is not caught here: the dictionary indexer throws KeyNotFoundException.
	/// </summary>
	List<SimTalismanDefinition> BuildTalismanSet(int setId)
	{
		if (setId == 0)
		{
			return null;
		}
		
		List<SimTalismanDefinition> result = new List<SimTalismanDefinition>(6);
		Dictionary<int, SimTunableObject> talismans =  this.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Talisman);
		SimTalismanBattleSetDefinition set = this.dataManager.GetAllTunableObjectsOfType(SimDataTypes.TalismanBattleSet)[setId] as SimTalismanBattleSetDefinition;
		
		// A slot id of 0 marks an empty slot, and filled slots keep slot order: with only slots 2
		// and 5 filled, the result is a two-item list in that order.
		if (set.slot1Id != 0) {result.Add(new SimTalismanDefinition(talismans[set.slot1Id] as SimTalismanDefinition, set.slot1Level));}
		if (set.slot2Id != 0) {result.Add(new SimTalismanDefinition(talismans[set.slot2Id] as SimTalismanDefinition, set.slot2Level));}
		if (set.slot3Id != 0) {result.Add(new SimTalismanDefinition(talismans[set.slot3Id] as SimTalismanDefinition, set.slot3Level));}
		if (set.slot4Id != 0) {result.Add(new SimTalismanDefinition(talismans[set.slot4Id] as SimTalismanDefinition, set.slot4Level));}
		if (set.slot5Id != 0) {result.Add(new SimTalismanDefinition(talismans[set.slot5Id] as SimTalismanDefinition, set.slot5Level));}
		if (set.slot6Id != 0) {result.Add(new SimTalismanDefinition(talismans[set.slot6Id] as SimTalismanDefinition, set.slot6Level));}
		
		// A set with all six slots empty returns null rather than an empty list.
		if (result.Count  == 0)
		{
			return null;
		}
	
		return result;
	}
	
	public void ScenarioVersusInit(SimScenarioData data, int questId, IDataVersionProvider dataVersionProvider)
	{
		// The quest is looked up through the indexer, so an unknown id throws; the result is null
		// only when the entry is not a SimQuestDefinition.
		SimQuestDefinition questDef = this.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest)[questId] as SimQuestDefinition;
		
		if (questDef != null)
		{
			ScenarioVersusInit(data, questDef, dataVersionProvider);
		}
	}
	
	/// <summary>
	/// Adds one AI-controlled challenger on the scenario's opponent faction, with one formation per
	/// quest battle and one character def per battle line, in line order.
	/// </summary>
	public void ScenarioVersusInit(SimScenarioData data, SimQuestDefinition quest, IDataVersionProvider  dataVersionProvider)
	{
		Dictionary<int, SimTunableObject> characters = this.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters);
		Lornetro.SimScenarioData.PlayerChallengerDef enemyDef = new Lornetro.SimScenarioData.PlayerChallengerDef();
		
		enemyDef.faction  = data.opponentFactionType;
		// A quest AI level below 1 is raised to 1, so 0 becomes 1.
		enemyDef.playerLevel = Math.Max(1, quest.aiPlayerLevel);
		enemyDef.controlType = ControlType.AI;

		foreach (SimBattleDefinition battle in quest.Battles)
		{
			SimScenarioData.BattleFormationDef formationDef = new SimScenarioData.BattleFormationDef();
			foreach (SimBattleLineDefinition battleline in battle.BattleLines)
			{
				SimCharacterDefinition character = characters[battleline.characterId] as SimCharacterDefinition;
				int[] combatLevels = this.BuildAbilitySet(battleline.abilitySet);
				SimCharacterDefinition battleCharacter = new SimCharacterDefinition(character, battleline.level, combatLevels);
				SimAIArchitypeDefinition aiArchetype = null;
				
				// An archetype id of 0, or one not found in the table, leaves the character
				// without an archetype.
				if (battleline.aiArchetype != 0)
				{
					SimTunableObject aiarch = null;
					if(this.dataManager.GetAllTunableObjectsOfType(SimDataTypes.AIArchetype).TryGetValue(battleline.aiArchetype, out aiarch))
					{
						aiArchetype = aiarch as SimAIArchitypeDefinition;
					}
				}

				List<SimTalismanDefinition> list = this.BuildTalismanSet(battleline.talismanSet);
				
				// Passing the battle line gives the def its attack order, locator position, boss
				// and immunity flags and battle line id.
				formationDef.characterDefList.Add(new Lornetro.SimScenarioData.BattleCharacterDef(battleCharacter, list, aiArchetype, battleline));
			}
			
			enemyDef.battleFormationList.Add(formationDef);
		}
		
		data.challengerList.Add(enemyDef);
	}
	
	public void ScenarioObjectivesInit(SimQuestDefinition quest)
	{
	}
	
	/// <summary>
	/// The player is always added first, so the human side is challenger 0 and the quest AI, when
	/// present, is challenger 1. A quest id of -1 builds a player-only scenario, and the Benchmark
	/// scope covers the whole build.
	/// </summary>
	public SimScenarioData GenerateScenarioData(PlayerPartyRecord player, int questId, IDataVersionProvider dataVersionProvider)
	{
		using (TalviNia.Benchmark.Start("QuestScenarioData for " + questId))
		{
			SimScenarioData data = new SimScenarioData();
		
			data.questId = questId;
			
			// Player Data
			ScenarioPlayerInit(data, player, FactionType.Team1, ControlType.Player, dataVersionProvider);
		
			// AI Data
			if (questId != -1)
			{
				SimQuestDefinition quest = this.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest)[questId] as SimQuestDefinition;
				if (quest != null)
				{
					ScenarioVersusInit(data, quest, dataVersionProvider);
					ScenarioObjectivesInit(quest);
				}
			}

			return data;
		}
	}
	
	public SimScenarioData GenerateMultiplayerScenarioData(PlayerPartyRecord playerLocal, PlayerPartyRecord playerRemote, bool isLocalPlayerTeam1, IDataVersionProvider dataVersionProvider)
	{
		using (TalviNia.Benchmark.Start("QuestScenarioData for Multiplayer"))
		{
			SimScenarioData data;
			
			// Team1 is always added first, so challengerList[0] is Team1 whichever side is local,
			// while the scenario's player faction follows the local side.
			if (isLocalPlayerTeam1)
			{
				data = new SimScenarioData(FactionType.Team1, FactionType.Team2);
				ScenarioPlayerInit(data, playerLocal,  FactionType.Team1, ControlType.Player, dataVersionProvider);
				ScenarioPlayerInit(data, playerRemote, FactionType.Team2, ControlType.RemotePlayer, dataVersionProvider);
			}
			else
			{
				data = new SimScenarioData(FactionType.Team2, FactionType.Team1);
				ScenarioPlayerInit(data, playerRemote, FactionType.Team1, ControlType.RemotePlayer, dataVersionProvider);
				ScenarioPlayerInit(data, playerLocal,  FactionType.Team2, ControlType.Player, dataVersionProvider);
			}
			// -1 marks a scenario with no quest, the same value GenerateScenarioData checks to
			// skip AI setup.
			data.questId = -1;

			return data;
		}
	}
	
	/// <summary>
	/// Uses the same layout as GenerateMultiplayerScenarioData, but the remote side is driven by
	/// ControlType.AI instead of RemotePlayer, and no benchmark scope is opened.
	/// </summary>
	public SimScenarioData GenerateAsyncMultiplayerScenarioData(PlayerPartyRecord playerLocal, PlayerPartyRecord playerRemote, bool isLocalPlayerTeam1, IDataVersionProvider  dataVersionProvider)
	{
		SimScenarioData data;
		
		if (isLocalPlayerTeam1)
		{
			data = new SimScenarioData(FactionType.Team1, FactionType.Team2);
			ScenarioPlayerInit(data, playerLocal, FactionType.Team1, ControlType.Player, dataVersionProvider);
			ScenarioPlayerInit(data, playerRemote, FactionType.Team2, ControlType.AI, dataVersionProvider);
		}
		else
		{
			data = new SimScenarioData(FactionType.Team2, FactionType.Team1);
			ScenarioPlayerInit(data, playerRemote, FactionType.Team1, ControlType.AI, dataVersionProvider);
			ScenarioPlayerInit(data, playerLocal, FactionType.Team2, ControlType.Player, dataVersionProvider);
		}
		data.questId = -1;

		return data;
	}	
}
