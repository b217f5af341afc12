/*
 * Checks loaded game data for broken cross-references and out-of-range values, and logs what it
 * finds. DataValidation maps a data type to a list of Validation rules, one per field.
 * ValidateDataType runs each rule over each object and adds up the failure counts and report text.
 * Rules can collect the objects they resolve. When a rule is marked recursive, those objects go to
 * ObjectValidation, which sends them back into DataValidation or into a reflective field check, so
 * validation can walk from one data type into the types it references. ValidateLoot follows its
 * own path: it resolves every loot-table edge first and then validates what it found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Lornetro;


public partial class SimDataValidator
{
    /// <summary>
    /// Stores the manager that the ID, loot-table and bulk lookups below all query; ValidateSO is
    /// the exception and uses its own database.
    /// </summary>
    public SimDataValidator(SimDataManager dataManager)
	{
		simDataManager = dataManager;
	}

	/// <summary>
	/// Runs every rule in columnsToCheck against every element and returns false if any rule
	/// reported a failure. All failures are logged together in one message that begins with the
	/// total count. When a rule is recursive, the objects it resolved are validated in turn. Those
	/// nested results are not added to errorCount here; a nested failure is logged by its own call.
	/// </summary>
	public bool ValidateDataType(SimDataTypes simDataType, Type dataType, List<Validation> columnsToCheck, ICollection<object> elementsToValidate = null)
	{
		// A null collection means "validate every loaded object of this type". An empty collection
		// is not null, so it validates nothing and returns true.
		if (elementsToValidate == null)
		{
			elementsToValidate = (from x in simDataManager.GetAllTunableObjectsOfType(simDataType, true).Values
				select x).Cast<object>().ToList<object>();
		}
		int errorCount = 0;
		string text = string.Empty;
		// Rules form the outer loop and elements the inner one. Each rule therefore gathers the
		// references from all elements into one list before any recursion starts.
		for (int i = 0; i < columnsToCheck.Count; i++)
		{
			Validation validation = columnsToCheck[i];
			List<object> list = null;
			// Each rule gets a fresh list, so the recursive pass for one field never sees objects
			// found by another field.
			list = new List<object>();
			foreach (object obj in elementsToValidate)
			{
				int itemErrorCount;
				string itemReport;
				// The rule writes its own failure count and report through the out parameters.
				// These are summed here, so one element can add several failures.
				validation.ValidationMethod(obj, dataType, simDataManager, list, out itemErrorCount, out itemReport);
				errorCount += itemErrorCount;
				text += itemReport;
			}
			// Recursion is limited to the objects this rule resolved. ObjectValidation picks the
			// validator from the runtime type of the first found object.
			if (validation.RecursiveCheck)
			{
				this.ObjectValidation(list, true);
			}
		}
		// Example: if two rules each fail on one element, errorCount is 2, the log reads
		// "...returned 2 errors." followed by both report lines, and the method returns false.
		if (errorCount > 0)
		{
			GARLETORDebug.LogError("Validation of " + simDataType.ToString() + " returned " + errorCount + " errors. " + text);
			return false;
		}
		return true;
	}
	/// <summary>
	/// Reads each named public field from objectToValidate by reflection and passes its value to
	/// the paired predicate. The names of failed fields are joined with ", " into a single logged
	/// message.
	/// </summary>
	public bool ValidateObjectFields(object objectToValidate, Type objectType, List<ValidationForObjects> fieldValidationList)
	{
		int failedFieldCount = 0;
		string text = string.Empty;
		for (int i = 0; i < fieldValidationList.Count; i++)
		{
			ValidationForObjects validationForObjects = fieldValidationList[i];
			FieldInfo field = objectType.GetField(validationForObjects.fieldToValidate);
			// A field name that does not exist stops the whole check at once, without looking at
			// the remaining fields. This counts as a failure.
			if (field == null)
			{
				GARLETORDebug.LogError("Requested validation field " + validationForObjects.fieldToValidate + " does not exist on class " + objectType.Name);
				return false;
			}
			object value = field.GetValue(objectToValidate);
			bool fieldValid = validationForObjects.fieldCheck(value);
			if (!fieldValid)
			{
				failedFieldCount++;
				if (text != string.Empty)
				{
					text += ", ";
				}
				text += validationForObjects.fieldToValidate;
			}
		}
		if (failedFieldCount > 0)
		{
			GARLETORDebug.LogError("Validation of fields: " + text + " failed. Isolate the element " + objectToValidate);
			return false;
		}
		return true;
	}
	/// <summary>
	/// Sends a list of found objects to the matching validator, chosen by the type of its first
	/// element. An empty list, or a first element of any other type, returns true without checking
	/// anything.
	/// </summary>
	public bool ObjectValidation(List<object> itemsToValidate, bool inDepth)
	{
		if (itemsToValidate.Count > 0)
		{
			object obj = itemsToValidate[0];
			// For tunable objects, the first element's dataType selects the DataValidation branch,
			// and the whole list is passed on as the set to validate.
			if (obj is SimTunableObject)
			{
				SimTunableObject simTunableObject = (SimTunableObject)obj;
				return this.DataValidation(simTunableObject.dataType, inDepth, itemsToValidate);
			}
			// For character scriptable objects, the reflective field check is used with one rule:
			// modelPrefab must be set.
			if (obj is CharacterScriptableObject)
			{
				return this.ValidateObjectFields(obj, typeof(CharacterScriptableObject), new List<ValidationForObjects>
				{
					new ValidationForObjects("modelPrefab", delegate(object modelPrefab)
					{
						// The cast lets Unity's overloaded comparison run, so a destroyed
						// GameObject counts as null here, as well as a missing reference.
						return (GameObject)modelPrefab != null;
					})
				});
			}
		}
		return true;
	}
	/// <summary>
	/// Maps a data type to its validator. The optional list narrows the check to those objects;
	/// null means all objects of the type are loaded and checked.
	/// </summary>
	public bool DataValidation(SimDataTypes dataTypeToCheck, bool inDepth, List<object> validationList = null)
	{
		switch (dataTypeToCheck)
		{
		case SimDataTypes.Characters:
			return this.ValidateCharacters(inDepth, validationList);
		case SimDataTypes.Actions:
			return this.ValidateAbilities(inDepth, validationList);
		case SimDataTypes.BattleLine:
			return this.ValidateBattleLines(inDepth, validationList);
		case SimDataTypes.QuestBattle:
			return this.ValidateQuestBattles(inDepth, validationList);
		case SimDataTypes.LocationEvent:
			return this.ValidateLocationEvents(inDepth, validationList);
		case SimDataTypes.Location:
			return this.ValidateLocations(inDepth, validationList);
		case SimDataTypes.WorldDifficulty:
			return this.ValidateDifficulties(inDepth, validationList);
		case SimDataTypes.World:
			return this.ValidateWorlds(inDepth, validationList);
		case SimDataTypes.TalismanBattleSet:
			return this.ValidateTalismanSet(inDepth, validationList);
		case SimDataTypes.Talisman:
			return this.ValidateTalismans(inDepth, validationList);
		case SimDataTypes.Runes:
			return this.ValidateRunes(inDepth, validationList);
		case SimDataTypes.Echoes:
			return this.ValidateEchoes(inDepth, validationList);
		case SimDataTypes.Souls:
			return this.ValidateSouls(inDepth, validationList);
		// Loot validation walks every loot table through the data manager, so any list passed here
		// is not forwarded.
		case SimDataTypes.LootTable:
			return this.ValidateLoot(inDepth);
		// Data types with no case here count as valid.
		default:
			return true;
		}
	}
	/// <summary>
	/// Passed as a CheckCondition. As the conditional check it means the rule always applies; as
	/// the force check it means IDs of zero or below are still looked up.
	/// </summary>
	private bool ValidateConditionTrue(object objectToCheck)
	{
		return true;
	}
	/// <summary>
	/// Passed as the force check, it makes IDs of zero or below count as "no reference" and skips
	/// them. Only positive IDs must resolve.
	/// </summary>
	private bool ValidateConditionFalse(object objectToCheck)
	{
		return false;
	}
	/// <summary>
	/// Range predicate for ValidateIntValue: zero passes and any negative value fails.
	/// </summary>
	private bool ValidateIntBiggerOrEqualsToZero(int intValue)
	{
		return intValue >= 0;
	}
	/// <summary>
	/// Builds the character rules and runs them over characterList, or over all characters when it
	/// is null. For several action slots the force check is agentType == SimAgentTypes.Eddie. For
	/// those agents a zero ID is still looked up and fails if nothing resolves. For other agents a
	/// zero ID is skipped.
	/// </summary>
	private bool ValidateCharacters(bool inDepth, List<object> characterList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("combatInfo.primaryAction", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), (object objectToCheck) => ((SimCharacterDefinition)objectToCheck).agentType == SimAgentTypes.Eddie, null),
			new SimDataValidator.ValidateID("combatInfo.secondaryAction", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("combatInfo.counterActionID", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), (object objectToCheck) => ((SimCharacterDefinition)objectToCheck).agentType == SimAgentTypes.Eddie, null),
			new SimDataValidator.ValidateID("combatInfo.reactionActionID", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), (object objectToCheck) => ((SimCharacterDefinition)objectToCheck).agentType == SimAgentTypes.Eddie, null),
			new SimDataValidator.ValidateID("combatInfo.specialActionID", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("combatInfo.allyActionID", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), (object objectToCheck) => ((SimCharacterDefinition)objectToCheck).agentType == SimAgentTypes.Eddie, null),
			new SimDataValidator.ValidateID("combatInfo.running", SimDataTypes.Actions, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), (object objectToCheck) => ((SimCharacterDefinition)objectToCheck).agentType == SimAgentTypes.Eddie, null),
			new SimDataValidator.ValidateID("combatInfo.equipppedEffects", SimDataTypes.Effects, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null),
			new SimDataValidator.ValidateIntValue("momentum", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("defence", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("briskness", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("brawn", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("breeding", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("maxHealth", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("magic", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("shellHealth", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("magicDefence", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("momentumCostToCritical", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("recoveryPerRound", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("maxEquipLevel", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateLootTable("lootTableName"),
			new SimDataValidator.ValidateSO("avatarSprite", inDepth)
		};
		// The fields listed above are read from SimCharacterDefinition by reflection, so every
		// name must match a public field on that class.
		return this.ValidateDataType(SimDataTypes.Characters, typeof(SimCharacterDefinition), columnsToCheck, characterList);
	}
	/// <summary>
	/// Actions hold a list of effect bundles. The in-list finder reads particleEffectID from each
	/// SimEffectBundle, and each ID it finds must resolve to an Effects entry.
	/// </summary>
	private bool ValidateAbilities(bool inDepth, List<object> abilitiesList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("particleEffectIDs", SimDataTypes.Effects, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.InListElementIDFinder(typeof(SimEffectBundle), "particleEffectID"))
		};
		// Runs the action rules over abilitiesList, or over all actions when the list is null.
		return this.ValidateDataType(SimDataTypes.Actions, typeof(SimActionBehaviour), columnsToCheck, abilitiesList);
	}
	/// <summary>
	/// Battle lines must point to an existing character, battle and talisman set. The talisman set
	/// is checked only when its ID is positive.
	/// </summary>
	private bool ValidateBattleLines(bool inDepth, List<object> battleLinesList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("rivalryParty.allies.member_1", SimDataTypes.Characters, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("battleID", SimDataTypes.Battle, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("talismanSets.member_1", SimDataTypes.TalismanBattleSet, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null)
		};
		return this.ValidateDataType(SimDataTypes.BattleLine, typeof(SimBattleLineDefinition), columnsToCheck, battleLinesList);
	}
	/// <summary>
	/// Quest battles must reference an existing battle and quest. Because the force check is always
	/// true, an ID of zero is looked up too and fails.
	/// </summary>
	private bool ValidateQuestBattles(bool inDepth, List<object> questBattlesList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("Battle", SimDataTypes.Battle, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("QuestID", SimDataTypes.Quest, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null)
		};
		return this.ValidateDataType(SimDataTypes.QuestBattle, typeof(SimQuestBattleDefinition), columnsToCheck, questBattlesList);
	}
	/// <summary>
	/// The two questID rules are mutually exclusive through isStoryEvent. A story event resolves
	/// its quest ID among StoryQuest entries, and any other event resolves it among Quest entries,
	/// so each event runs exactly one of them.
	/// </summary>
	private bool ValidateLocationEvents(bool inDepth, List<object> locationEventsList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("questID", SimDataTypes.Quest, inDepth, (object tunableObject) => !((SimLocationEventDefinition)tunableObject).isStoryEvent, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("questID", SimDataTypes.StoryQuest, inDepth, (object tunableObject) => ((SimLocationEventDefinition)tunableObject).isStoryEvent, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("locationID", SimDataTypes.Location, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null)
		};
		return this.ValidateDataType(SimDataTypes.LocationEvent, typeof(SimLocationEventDefinition), columnsToCheck, locationEventsList);
	}
	/// <summary>
	/// Locations must reference an existing difficulty and world, and zero IDs are looked up too.
	/// </summary>
	private bool ValidateLocations(bool inDepth, List<object> locationsList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("difficultyID", SimDataTypes.WorldDifficulty, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateID("worldID", SimDataTypes.World, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null)
		};
		return this.ValidateDataType(SimDataTypes.Location, typeof(SimLocationDefinition), columnsToCheck, locationsList);
	}
	/// <summary>
	/// Difficulties resolve their SpaceMap field against World entries.
	/// </summary>
	private bool ValidateDifficulties(bool inDepth, List<object> worldDifficultiesList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("SpaceMap", SimDataTypes.World, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null)
		};
		return this.ValidateDataType(SimDataTypes.WorldDifficulty, typeof(SimWorldDifficultyDefinition), columnsToCheck, worldDifficultiesList);
	}
	/// <summary>
	/// Worlds must reference an existing space map.
	/// </summary>
	private bool ValidateWorlds(bool inDepth, List<object> worldDifficultiesList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("spaceMapID", SimDataTypes.SpaceMap, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null)
		};
		return this.ValidateDataType(SimDataTypes.World, typeof(SimWorldDefinition), columnsToCheck, worldDifficultiesList);
	}
	/// <summary>
	/// A talisman set has five slots, each checked on its own. Zero or negative slots count as
	/// empty and pass; a positive ID must resolve to a Talisman.
	/// </summary>
	private bool ValidateTalismanSet(bool inDepth, List<object> talismanSetList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("talismanIDs.member_1", SimDataTypes.Talisman, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null),
			new SimDataValidator.ValidateID("talismanIDs.member_2", SimDataTypes.Talisman, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null),
			new SimDataValidator.ValidateID("talismanIDs.member_3", SimDataTypes.Talisman, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null),
			new SimDataValidator.ValidateID("talismanIDs.member_4", SimDataTypes.Talisman, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null),
			new SimDataValidator.ValidateID("talismanIDs.member_5", SimDataTypes.Talisman, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionFalse), null)
		};
		return this.ValidateDataType(SimDataTypes.TalismanBattleSet, typeof(SimTalismanBattleSetDefinition), columnsToCheck, talismanSetList);
	}
	/// <summary>
	/// Talismans must reference existing set effects, and every stat field must be zero or more.
	/// </summary>
	private bool ValidateTalismans(bool inDepth, List<object> talismansList)
	{
		List<SimDataValidator.Validation> columnsToCheck = new List<SimDataValidator.Validation>
		{
			new SimDataValidator.ValidateID("talismanSetEffects", SimDataTypes.TalismanSetEffects, inDepth, new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), new SimDataValidator.ValidateID.CheckCondition(this.ValidateConditionTrue), null),
			new SimDataValidator.ValidateIntValue("health", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("magic", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("magicDefence", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("strength", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("defence", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("speed", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("supportReload", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("prowlReload", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("momentum", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("scout", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("dodge", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("save", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero)),
			new SimDataValidator.ValidateIntValue("retaliate", new SimDataValidator.ValidateIntValue.intValueCheck(this.ValidateIntBiggerOrEqualsToZero))
		};
		return this.ValidateDataType(SimDataTypes.Talisman, typeof(SimTalismanDefinition), columnsToCheck, talismansList);
	}
	private bool ValidateRunes(bool inDepth, List<object> runessList)
	{
		return true;
	}
	private bool ValidateEchoes(bool inDepth, List<object> echoesList)
	{
		return true;
	}
	private bool ValidateSouls(bool inDepth, List<object> soulsList)
	{
		return true;
	}
	/// <summary>
	/// Validates loot in two phases. First, every edge of every version of every loot table is
	/// resolved to its referenced object, and each unresolved reference adds one error and one "not
	/// found;" entry to the report. Then the resolved objects are passed, grouped by kind, to the
	/// matching type validators.
	/// </summary>
	private bool ValidateLoot(bool inDepth)
	{
		IList<SimLootGraphNodeDefinition> allLootTables = simDataManager.GetAllLootTables();
		List<object> list = new List<object>();
		List<object> talismansFound = new List<object>();
		List<object> runesFound = new List<object>();
		List<object> echoesFound = new List<object>();
		List<object> soulsAndFragmentsFound = new List<object>();
		List<object> list6 = new List<object>();
		string text = string.Empty;
		int errorCount = 0;
		// Example: if two tables each have an edge to a rune ID that does not exist, two "Rune ...
		// not found;" entries are added and errorCount becomes 2 before the second phase starts.
		foreach (SimLootGraphNodeDefinition simLootGraphNodeDefinition in allLootTables)
		{
			// Each loot table can hold several versions, and the edges of every version are
			// checked, not just the current one.
			foreach (int version in simLootGraphNodeDefinition.AvailableVersions)
			{
				IList<SimLootGraphEdgeDefinition> edges = simLootGraphNodeDefinition.GetEdges(version);
				for (int j = 0; j < edges.Count; j++)
				{
					SimLootGraphEdgeDefinition simLootGraphEdgeDefinition = edges[j];
					// Each LootType has its own lookup by TypeReferenceID. Loot types without a
					// branch here are passed over.
					if (simLootGraphEdgeDefinition.LootType == SimLootType.Character)
					{
						SimCharacterDefinition simCharacterDefinition = simDataManager.GetTunableObjectOfType(SimDataTypes.Characters, simLootGraphEdgeDefinition.TypeReferenceID, true) as SimCharacterDefinition;
						if (simCharacterDefinition != null)
						{
							list.Add(simCharacterDefinition);
						}
						else
						{
							string reportSoFar = text;
							text = string.Concat(new object[]
							{
								reportSoFar,
								"Character ",
								simLootGraphEdgeDefinition.TypeReferenceID,
								" from loottable ",
								simLootGraphNodeDefinition.name,
								" type ",
								simLootGraphEdgeDefinition.LootType,
								" not found;"
							});
							// A missing character is counted here and is not added to the list
							// passed to ValidateCharacters.
							errorCount++;
						}
					}
					if (simLootGraphEdgeDefinition.LootType == SimLootType.Talisman)
					{
						SimTalismanDefinition simTalismanDefinition = simDataManager.GetTunableObjectOfType(SimDataTypes.Talisman, simLootGraphEdgeDefinition.TypeReferenceID, true) as SimTalismanDefinition;
						if (simTalismanDefinition != null)
						{
							talismansFound.Add(simTalismanDefinition);
						}
						else
						{
							string reportSoFar = text;
							text = string.Concat(new object[]
							{
								reportSoFar,
								" Talisman ",
								simLootGraphEdgeDefinition.TypeReferenceID,
								" from loottable ",
								simLootGraphNodeDefinition.name,
								" type ",
								simLootGraphEdgeDefinition.LootType,
								" not found;"
							});
							errorCount++;
						}
					}
					if (simLootGraphEdgeDefinition.LootType == SimLootType.Rune)
					{
						SimRuneDefinition simRuneDefinition = simDataManager.GetTunableObjectOfType(SimDataTypes.Runes, simLootGraphEdgeDefinition.TypeReferenceID, true) as SimRuneDefinition;
						if (simRuneDefinition != null)
						{
							runesFound.Add(simRuneDefinition);
						}
						else
						{
							string reportSoFar = text;
							text = string.Concat(new object[]
							{
								reportSoFar,
								"Rune ",
								simLootGraphEdgeDefinition.TypeReferenceID,
								" from loottable ",
								simLootGraphNodeDefinition.name,
								" type ",
								simLootGraphEdgeDefinition.LootType,
								" not found;"
							});
							errorCount++;
						}
					}
					if (simLootGraphEdgeDefinition.LootType == SimLootType.Echo)
					{
						SimEchoDefinition simEchoDefinition = simDataManager.GetTunableObjectOfType(SimDataTypes.Echoes, simLootGraphEdgeDefinition.TypeReferenceID, true) as SimEchoDefinition;
						if (simEchoDefinition != null)
						{
							echoesFound.Add(simEchoDefinition);
						}
						else
						{
							string reportSoFar = text;
							text = string.Concat(new object[]
							{
								reportSoFar,
								"Echo ",
								simLootGraphEdgeDefinition.TypeReferenceID,
								" from loottable ",
								simLootGraphNodeDefinition.name,
								" type ",
								simLootGraphEdgeDefinition.LootType,
								" not found;"
							});
							errorCount++;
						}
					}
					if (simLootGraphEdgeDefinition.LootType == SimLootType.Soul)
					{
						SimSoulDefinition simSoulDefinition = simDataManager.GetTunableObjectOfType(SimDataTypes.Souls, simLootGraphEdgeDefinition.TypeReferenceID, true) as SimSoulDefinition;
						if (simSoulDefinition != null)
						{
							soulsAndFragmentsFound.Add(simSoulDefinition);
						}
						else
						{
							string reportSoFar = text;
							text = string.Concat(new object[]
							{
								reportSoFar,
								"Soul ",
								simLootGraphEdgeDefinition.TypeReferenceID,
								" from loottable ",
								simLootGraphNodeDefinition.name,
								" type ",
								simLootGraphEdgeDefinition.LootType,
								" not found;"
							});
							errorCount++;
						}
					}
					if (simLootGraphEdgeDefinition.LootType == SimLootType.Fragment)
					{
						// Fragments are collected in the same list as souls, so both go to
						// ValidateSouls together.
						SimFragmentDefinition simFragmentDefinition = simDataManager.GetTunableObjectOfType(SimDataTypes.Fragments, simLootGraphEdgeDefinition.TypeReferenceID, true) as SimFragmentDefinition;
						if (simFragmentDefinition != null)
						{
							soulsAndFragmentsFound.Add(simFragmentDefinition);
						}
						else
						{
							string reportSoFar = text;
							text = string.Concat(new object[]
							{
								reportSoFar,
								"Fragment ",
								simLootGraphEdgeDefinition.TypeReferenceID,
								" from loottable ",
								simLootGraphNodeDefinition.name,
								" type ",
								simLootGraphEdgeDefinition.LootType,
								" not found;"
							});
							errorCount++;
						}
					}
				}
			}
		}
		// Each validator that fails in the second phase adds one error, however many failures it
		// logged itself. An empty found list validates nothing, because it is not null.
		if (!this.ValidateCharacters(inDepth, list))
		{
			errorCount++;
		}
		if (!this.ValidateTalismans(inDepth, talismansFound))
		{
			errorCount++;
		}
		if (!this.ValidateRunes(inDepth, runesFound))
		{
			errorCount++;
		}
		if (!this.ValidateEchoes(inDepth, echoesFound))
		{
			errorCount++;
		}
		if (!this.ValidateSouls(inDepth, soulsAndFragmentsFound))
		{
			errorCount++;
		}
		if (!this.ValidateSouls(inDepth, list6))
		{
			errorCount++;
		}
		// Either a non-empty report or a count from the second phase fails the check. The report
		// logged here holds only the "not found" entries; second-phase details are logged by their
		// own validators.
		if (!string.IsNullOrEmpty(text) || errorCount > 0)
		{
			GARLETORDebug.LogError("Loot Validation failed " + text);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Set once in the constructor and used for all lookups of tunable objects.
	/// </summary>
	private SimDataManager simDataManager;

	public abstract partial class Validation
	{
		/// <summary>
		/// Defaults for subclasses that do not override them: SimDataTypes.LENGTH as the data type
		/// and an empty field name.
		/// </summary>
		protected Validation()
		{
			this.simDataType = SimDataTypes.LENGTH;
			this.containerField = string.Empty;
		}

		/// <summary>
		/// Contract for every rule: check one item of type itemType, optionally add resolved
		/// objects to objectsFound, and report failures through failCount and report. A non-empty
		/// report is appended to the caller's summary.
		/// </summary>
		public abstract bool ValidationMethod(object currentItem, Type itemType, SimDataManager dataManager, List<object> objectsFound, out int failCount, out string report);

		/// <summary>
		/// Read by ValidateDataType to decide whether the objects this rule found get validated in
		/// turn.
		/// </summary>
		public bool RecursiveCheck
		{
			get
			{
				return this.recursiveCheck;
			}
		}

		public SimDataTypes SimDataType
		{
			get
			{
				return this.simDataType;
			}
		}

		public string ContainerField
		{
			get
			{
				return this.containerField;
			}
		}

		/// <summary>
		/// Set by each subclass constructor. ValidateIntValue and ValidateLootTable set it to
		/// false.
		/// </summary>
		protected bool recursiveCheck;

		/// <summary>
		/// Name of the public field to read by reflection on the item's type.
		/// </summary>
		protected string containerField;
	}

	public partial class ValidationForObjects
	{
		/// <summary>
		/// Pairs a public field name with a predicate on its boxed value. ValidateObjectFields uses
		/// it for objects that are not tunable data.
		/// </summary>
		public ValidationForObjects(string fieldName, ObjectFieldCheck fieldCheckMethod)
		{
			this.fieldToValidate = fieldName;
			this.fieldCheck = fieldCheckMethod;
		}

		public ObjectFieldCheck fieldCheck;

		public string fieldToValidate = string.Empty;
	}

	public partial class ValidateID : Validation
	{
		/// <summary>
		/// The conditional check decides whether the rule applies to an item at all. The force
		/// check decides whether an ID of zero or below is still looked up. A non-null finder
		/// switches the rule to treat the field as a list whose elements carry the IDs.
		/// </summary>
		public ValidateID(string idContainerFieldName, SimDataTypes typeToCheck, bool inDepthValidation, CheckCondition checkCondition, CheckCondition forceCheck, InListElementIDFinder idContainedInList = null)
		{
			this.containerField = idContainerFieldName;
			this.simDataType = typeToCheck;
			this.recursiveCheck = inDepthValidation;
			this.conditionalCheck = checkCondition;
			this.forceIDCheck = forceCheck;
			this.inListElementIDSearch = idContainedInList;
		}

		/// <summary>
		/// Called with the item. When it returns true, even a zero or negative ID must resolve.
		/// </summary>
		public CheckCondition forceIDCheck;

		/// <summary>
		/// Called first. When it returns false, the item passes this rule without its field being
		/// read.
		/// </summary>
		public CheckCondition conditionalCheck;

		/// <summary>
		/// Reads the ID field from each element when the container field holds a collection.
		/// </summary>
		public InListElementIDFinder inListElementIDSearch;

		/// <summary>
		/// True when a finder was supplied, which switches ValidationMethod to the collection path.
		/// </summary>
		public bool inList
		{
			get
			{
				return this.inListElementIDSearch != null;
			}
		}

		/// <summary>
		/// Reads the ID or IDs from the container field and looks each one up among simDataType
		/// entries. Each ID that does not resolve adds one failure. Each resolved object is added
		/// to objectsFound once, with duplicates skipped, so a recursive pass checks it once per
		/// rule.
		/// </summary>
		public override bool ValidationMethod(object itemToValidate, Type itemType, SimDataManager dataManager, List<object> objectsFound, out int failCount, out string report)
		{
			failCount = 0;
			report = string.Empty;
			string text = string.Empty;
			// The item must be a SimTunableObject, because its id and name go into the report.
			SimTunableObject simTunableObject = (SimTunableObject)itemToValidate;
			// If the condition is false, no field is read and the method returns true with no
			// failures.
			if (this.conditionalCheck(simTunableObject))
			{
				FieldInfo field = itemType.GetField(this.containerField);
				if (field == null)
				{
					GARLETORDebug.LogError("Requested ValidationID containerField " + this.containerField + " does not exist on class " + itemType.Name);
					failCount++;
					return false;
				}
				// Single-ID path: the field must hold a boxed int.
				if (!this.inList)
				{
					// The unboxing cast needs the field to be declared as int; any other type
					// throws.
					int referencedID = (int)field.GetValue(simTunableObject);
					// Example with the force check set to ValidateConditionFalse: ID 0 is skipped,
					// ID 12 is looked up, and if nothing resolves the field name is added to the
					// report and failCount becomes 1.
					if (referencedID > 0 || this.forceIDCheck(simTunableObject))
					{
						SimTunableObject tunableObjectOfType = dataManager.GetTunableObjectOfType(this.simDataType, referencedID, true);
						if (tunableObjectOfType == null)
						{
							failCount++;
							if (text != string.Empty)
							{
								text += ", ";
							}
							text += this.containerField;
						}
						else if (objectsFound != null && !objectsFound.Contains(tunableObjectOfType))
						{
							objectsFound.Add(tunableObjectOfType);
						}
					}
				}
				else
				{
					// Collection path: the field value is enumerated as an IEnumerable and copied,
					// so every element is handed to the finder.
					List<object> list = (field.GetValue(simTunableObject) as IEnumerable).Cast<object>().ToList<object>();
					for (int i = 0; i < list.Count; i++)
					{
						// A null result means the finder's field does not exist on its type, and
						// the element is skipped without any failure.
						object foundElement = this.inListElementIDSearch.GetFoundElement(list[i]);
						if (foundElement != null)
						{
							int elementID = (int)foundElement;
							if (elementID > 0 || this.forceIDCheck(simTunableObject))
							{
								SimTunableObject tunableObjectOfType2 = dataManager.GetTunableObjectOfType(this.simDataType, elementID, true);
								if (tunableObjectOfType2 == null)
								{
									failCount++;
									if (text != string.Empty)
									{
										text += ", ";
									}
									// Failures on the collection path record the field name and
									// the failing ID, for example "particleEffectIDs:7", separated
									// by ", ".
									text = text + this.containerField + ":" + elementID;
								}
								else if (objectsFound != null && !objectsFound.Contains(tunableObjectOfType2))
								{
									objectsFound.Add(tunableObjectOfType2);
								}
							}
						}
					}
				}
				if (failCount > 0)
				{
					// One report line per failing item, naming its id and name and ending in a
					// newline, so the joined log shows one item per line.
					report = report + "Validation of fields: " + text + " failed. Isolate the element with the id " + simTunableObject.id + " and the name " + simTunableObject.name + Environment.NewLine;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Describes where the ID sits inside each list element: a public field named
		/// idContainerField on dataType.
		/// </summary>
		public class InListElementIDFinder
		{
			public InListElementIDFinder(Type dataTypeToSearchInto, string idToReturn)
			{
				this.idContainerField = idToReturn;
				this.dataType = dataTypeToSearchInto;
			}

			public FieldInfo GetField()
			{
				return this.dataType.GetField(this.idContainerField);
			}

			/// <summary>
			/// Returns that field's value from the given element, or null when the field does not
			/// exist on dataType.
			/// </summary>
			public object GetFoundElement(object objectToSearchInto)
			{
				FieldInfo field = this.dataType.GetField(this.idContainerField);
				if (field != null)
				{
					return field.GetValue(objectToSearchInto);
				}
				return null;
			}

			public Type dataType;

			public string idContainerField = string.Empty;
		}
	}

	public partial class ValidateIntValue : Validation
	{
		/// <summary>
		/// Checks one public int field against a predicate. It never recurses and collects no
		/// objects.
		/// </summary>
		public ValidateIntValue(string idContainerFieldName, intValueCheck valueCheckMethod)
		{
			this.containerField = idContainerFieldName;
			this.valueCheck = valueCheckMethod;
			this.recursiveCheck = false;
			this.simDataType = SimDataTypes.LENGTH;
		}

		public override bool ValidationMethod(object itemToValidate, Type itemType, SimDataManager dataManager, List<object> objectsFound, out int failCount, out string report)
		{
			failCount = 0;
			report = string.Empty;
			SimTunableObject simTunableObject = (SimTunableObject)itemToValidate;
			FieldInfo field = itemType.GetField(this.containerField);
			if (field == null)
			{
				GARLETORDebug.LogError("Requested ValidateInt containerField " + this.containerField + " does not exist on class " + itemType.Name);
				failCount++;
				return false;
			}
			// The field must be declared as int for the unboxing cast to succeed. A value that
			// fails the predicate counts as one failure.
			int intValue = (int)field.GetValue(simTunableObject);
			if (!this.valueCheck(intValue))
			{
				failCount++;
			}
			if (failCount > 0)
			{
				report = report + "ValidateInt. Field " + this.containerField + " is bad Isolate the element with the id " + simTunableObject.id + " and the name " + simTunableObject.name + Environment.NewLine;
				return false;
			}
			return true;
		}

		public Type dataType;

		private intValueCheck valueCheck;
	}

	public class ValidateLootTable : Validation
	{
		/// <summary>
		/// Checks that a string field names a loot table known to the data manager. It does not
		/// recurse.
		/// </summary>
		public ValidateLootTable(string idContainerFieldName)
		{
			this.containerField = idContainerFieldName;
			this.recursiveCheck = false;
			this.simDataType = SimDataTypes.LootTable;
		}

		public override bool ValidationMethod(object itemToValidate, Type itemType, SimDataManager dataManager, List<object> objectsFound, out int failCount, out string report)
		{
			failCount = 0;
			report = string.Empty;
			SimTunableObject simTunableObject = (SimTunableObject)itemToValidate;
			FieldInfo field = itemType.GetField(this.containerField);
			if (field == null)
			{
				GARLETORDebug.LogError("Requested ValidateLootTable containerField " + this.containerField + " does not exist on class " + itemType.Name);
				failCount++;
				return false;
			}
			// The field is read as a string, and the name itself goes into the report so the bad
			// value can be found.
			string Name = (string)field.GetValue(simTunableObject);
			if (!dataManager.LootTableExists(Name))
			{
				failCount++;
			}
			if (failCount > 0)
			{
				report = report + "ValidateString Field " + Name + " is bad Isolate the element with the id " + simTunableObject.id + " and the name " + simTunableObject.name + Environment.NewLine;
				return false;
			}
			return true;
		}

		public Type dataType;
	}

	public class ValidateSO : Validation
	{
		/// <summary>
		/// Resolves a string field as the name of a scriptable object. When validateObjectValues is
		/// true, the objects found are checked in turn by ObjectValidation, which tests modelPrefab
		/// for character scriptable objects.
		/// </summary>
		public ValidateSO(string idContainerFieldName, bool validateObjectValues)
		{
			this.containerField = idContainerFieldName;
			this.recursiveCheck = validateObjectValues;
			this.simDataType = SimDataTypes.LENGTH;
		}

		public override bool ValidationMethod(object itemToValidate, Type itemType, SimDataManager dataManager, List<object> objectsFound, out int failCount, out string report)
		{
			failCount = 0;
			report = string.Empty;
			SimTunableObject simTunableObject = (SimTunableObject)itemToValidate;
			FieldInfo field = itemType.GetField(this.containerField);
			if (field == null)
			{
				GARLETORDebug.LogError("Requested ValidateSO containerField " + this.containerField + " does not exist on class " + itemType.Name);
				failCount++;
				return false;
			}
			string scriptableObjectName = (string)field.GetValue(simTunableObject);
			// This lookup goes through the ScriptableObjectDatabase singleton, not the data
			// manager passed in.
			ScriptableObject scriptableObjectByName = Singleton<ScriptableObjectDatabase>.Instance.GetScriptableObjectByName(scriptableObjectName);
			if (scriptableObjectByName == null)
			{
				failCount++;
			}
			else if (objectsFound != null && !objectsFound.Contains(scriptableObjectByName))
			{
				// Only objects that were found are collected, and each is collected once per rule,
				// so a recursive pass never receives a null.
				objectsFound.Add(scriptableObjectByName);
			}
			if (failCount > 0)
			{
				report = report + "ValidateSO: SO " + scriptableObjectName + " was not found in the ScriptableObjectDatabase. Check the field " + this.containerField + " in the element with the id " + simTunableObject.id + " and the name " + simTunableObject.name + Environment.NewLine;
				return false;
			}
			return true;
		}

		public Type dataType;
	}
}
