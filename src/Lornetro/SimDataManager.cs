/*
 * Loads tuning data from files into an in-memory store keyed by data type, then data version, then
 * id, and answers lookups from that store. A static table maps each SimDataTypes value to a
 * DataFormat giving its file name, its layout (JSON records or member-per-row columns) and its
 * object type, and Load/LoadAll read each file through SimFileManager and let DataFormat parse it
 * into SimDataWrapper entries. LoadAll then builds name-keyed and specialised indexes from the
 * loaded objects, so those indexes and the loot table getters need LoadAll to have run first.
 * UpdateData, ReadData and WriteData edit the same store in place, and Save passes one version's
 * objects to DataFormat.SaveData.
 */
namespace Lornetro {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using GARLETOR;
	using GARLETOR.SimData.Enums;
	using TalviNia;

	using common.x.tinyjson;
	using common.x.tinyjson.types;
	using online.common.services.photon;

	/// <summary>
	/// Contains logic for retrieving, loading, and saving sim data (<see cref="SimTunableObject"/> and its derived classes).
	/// </summary>
	public partial class SimDataManager {
		/// <summary>
		/// Prefix joined to every DataFormat filename, in PreloadData, ProcessData and both
		/// coroutines, to form the path handed to SimFileManager.
		/// </summary>
		public static string RelativeDirectory = AuthenticatePhotonClientResponse.StopAllConnections("", 5209);

		#region Constants
		/// <summary>
		/// Field counts of the two JSON record layouts that ProcessJson accepts: id, type name and
		/// JSON, or id, version, type name and JSON. A file with any other field count loads
		/// nothing.
		/// </summary>
		private const int numberOfDataColumns = 3;
		private const int numberOfDataColumnsWithVersion = 4;

		/// <summary>
		/// Version used by every overload that takes no explicit version. Objects parsed from the
		/// three-field JSON layout or from column files get no version assigned here, so they land
		/// under whatever version their deserialised or constructed state holds.
		/// </summary>
		private const int defaultDataVersion = 1;
		#endregion

		#region Fields
		private SimFileManager fileManager;
		/// <summary>
		/// Maps a loot table name to every loaded version of it. The field stays null until
		/// BuildLootTableIndex runs inside LoadAll, and every loot table getter dereferences it.
		/// </summary>
		private Dictionary<string, VersionedLootTable> _lootTableIndex;

		private readonly EffectBundleSummaryIndex EffectBundleSummaryIndex;	// Helps extract cleaner data from effect bundles.
		public readonly BattleIndex BattleIndex;							// Helps extract cleaner data from battles.
		public readonly BattleLineIndex BattleLineIndex;					// Used for real time battle speed estimations, optimized for fast server logic lookups. A lot of params copied from battle index.
		public readonly QuestBattleIndex QuestBattleIndex;					// Helps extract cleaner data from battles.
		private readonly BattleLineTunableEffectIndex BattleLineTunableEffectIndex;
		#endregion

		#region Logic Data Members
		/// <summary>
		/// Drop info definitions of data version 1, keyed by name. Built by BuildDropInfoIndex.
		/// </summary>
		public Dictionary<string, SimDropInfoDefinition> DropInfoIndex;
		/// <summary>
		/// Quest and story quest ids of data version 1, keyed by name, both kinds in one
		/// dictionary. Built by BuildQuestProgressionIndex.
		/// </summary>
		public Dictionary<string, int> QuestIndex;
		public Dictionary<string, SimProgressionScriptDefinition> ProgressionScriptsIndex;
		public HashSet<int> AbilitiesPowerUpEchoIndex; // Set of echo ids that power up a Special or Super
		public Dictionary<long, List<SimSlotExpansionDefinition>> SlotExpansionIndex; // <Slot expansion type, Sorted list of definitions>

		public ulong DataHash = 0;
		#endregion

		public SimDataManager() {
			// Starts empty. Wrappers are created lazily when the first object of a type is parsed,
			// so a type whose file produced nothing has no entry, and indexers on it throw
			// KeyNotFoundException.
			simTunableObjectDictionaryBySDTByVersion = new Dictionary<SimDataTypes, SimDataWrapper>(30);
			// The item types that GetDatabaseSimItemDefinition searches, in this order. The first
			// type holding the id wins.
			databaseSimDataTypes = new SimDataTypes[] {
				SimDataTypes.Echoes, SimDataTypes.Runes, SimDataTypes.Talisman, SimDataTypes.Characters, SimDataTypes.Costumes, 
				SimDataTypes.Souls, SimDataTypes.Keys, SimDataTypes.Modifier, SimDataTypes.Fragments
			};

			this.EffectBundleSummaryIndex = new EffectBundleSummaryIndex();
			this.BattleIndex = new BattleIndex();
			this.BattleLineIndex = new BattleLineIndex();
			this.QuestBattleIndex = new QuestBattleIndex();
			this.BattleLineTunableEffectIndex = new BattleLineTunableEffectIndex();

			this.fileManager = new SimFileManager();

			// The store is still empty at this point, so this call clears nothing. It matters only
			// when called again later, because it keeps wrappers and version keys.
			this.ResetAllDictionaries();
		}

		static SimDataManager() {
			// Runs once, before the first use of the type. ResetStaticVariables rebuilds the same
			// table with fresh DataFormat instances.
			dataFiles = GetDataFiles();
		}

		/// <summary>
		/// Number of entries in the static data file table, which is the number of files that
		/// LoadAll and the coroutines process.
		/// </summary>
		public static int GetDataFileCount() {
			return dataFiles.Count;
		}

		// SimDataTypes has private data members that are relative to the root directory of this project. Data is pulled via 'this.Load(SimDataTypes type)'.
		private static Dictionary<SimDataTypes, DataFormat> GetDataFiles() {
			// Each entry gives the file name, the parse layout, the object type and validateId.
			// For JSON entries the object type is not used by ProcessJson, because each record
			// names its own type, and validateId is only checked by ProcessCSV. Several keys share
			// one object type, such as SimGrowthCurveDefinition or SimVariableDefinition, so they
			// differ only by file.
			return new Dictionary<SimDataTypes, DataFormat>() {
				{ SimDataTypes.Actions, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8017), DataFormatTypes.JSON, typeof(SimEventBehaviour), true) },
				{ SimDataTypes.Effects, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7380), DataFormatTypes.JSON, typeof(SimEventBehaviour), true) }, 
				{ SimDataTypes.Modifier, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5951), DataFormatTypes.COLUMNS, typeof(SimModifierDefinition), true) },
				{ SimDataTypes.Quest, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9545), DataFormatTypes.COLUMNS, typeof(SimQuestDefinition), true) },
				{ SimDataTypes.BattleDialogueSequence, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8268), DataFormatTypes.COLUMNS, typeof(SimBattleDialogueSequenceDefinition), false) },
				{ SimDataTypes.AbilityLevelSets, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5437), DataFormatTypes.COLUMNS, typeof(SimAbilitySetDefinition), false) },
				{ SimDataTypes.CharacterRecipe, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5045), DataFormatTypes.COLUMNS, typeof(SimCharacterRecipeDefinition), true) },
				{ SimDataTypes.TalismanRecipe, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8378), DataFormatTypes.COLUMNS, typeof(SimTalismanRecipeDefinition), true) },
				{ SimDataTypes.DropInfo, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7494), DataFormatTypes.JSON, typeof(SimDropInfoDefinition), false) },
				{ SimDataTypes.CharacterAbilityLevels, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6639), DataFormatTypes.JSON, typeof(SimAbilityLevelDefinition), false) },
				{ SimDataTypes.ProgressionScript, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7661), DataFormatTypes.JSON, typeof(SimProgressionScriptDefinition), false) },
				{ SimDataTypes.Keys, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8826), DataFormatTypes.COLUMNS, typeof(SimKeyDefinition), true) },
				{ SimDataTypes.TalismanRankData, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7329), DataFormatTypes.JSON, typeof(SimGrowthCurveDefinition), false) },
				{ SimDataTypes.Echoes, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8086), DataFormatTypes.COLUMNS, typeof(SimEchoDefinition), true) },
				{ SimDataTypes.Souls, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7866), DataFormatTypes.COLUMNS, typeof(SimSoulDefinition), true) },
				{ SimDataTypes.Runes, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6467), DataFormatTypes.COLUMNS, typeof(SimRuneDefinition), true) },
				{ SimDataTypes.Fragments, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5577), DataFormatTypes.COLUMNS, typeof(SimFragmentDefinition), true) },
				{ SimDataTypes.PlayerRankData, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7135), DataFormatTypes.JSON, typeof(SimGrowthCurveDefinition), false) },
				{ SimDataTypes.CharacterRankData, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5706), DataFormatTypes.JSON, typeof(SimGrowthCurveDefinition), false) },
				{ SimDataTypes.TalismanSetEffects, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8574), DataFormatTypes.COLUMNS, typeof(SimTalismanSetEffectDefinition), false) },
				{ SimDataTypes.TalismanGrowthCurves, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9464), DataFormatTypes.JSON, typeof(SimGrowthCurveDefinition), false) },
				{ SimDataTypes.CharacterKillValues, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6973), DataFormatTypes.JSON, typeof(SimLootValueLookupDefinition), false) },
				{ SimDataTypes.CharacterLootValues, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6843), DataFormatTypes.JSON, typeof(SimLootValueLookupDefinition), false) },
				{ SimDataTypes.TalismanLootValues, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7593), DataFormatTypes.JSON, typeof(SimLootValueLookupDefinition), false) },
				{ SimDataTypes.WorldDifficulty, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9537), DataFormatTypes.COLUMNS, typeof(SimWorldDifficultyDefinition), false) },
				{ SimDataTypes.Variable, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7039), DataFormatTypes.COLUMNS, typeof(SimVariableDefinition), false) },
				{ SimDataTypes.AIVariable, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6146), DataFormatTypes.COLUMNS, typeof(SimAIVariableDefinition), false) },
				{ SimDataTypes.BehaviourTree, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6736), DataFormatTypes.COLUMNS, typeof(SimBehaviourTreeDefinition), false) },
				{ SimDataTypes.StoryQuest, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6264), DataFormatTypes.COLUMNS, typeof(SimStoryDefinition), false) },
				{ SimDataTypes.SpaceMap, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6818), DataFormatTypes.COLUMNS, typeof(SimSpaceMapDefinition), false) },
				{ SimDataTypes.LootTable, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6915), DataFormatTypes.COLUMNS, typeof(SimLootGraphNodeDefinition), false) },
				{ SimDataTypes.LocationEvent, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6700), DataFormatTypes.COLUMNS, typeof(SimLocationEventDefinition), false) },
				{ SimDataTypes.World, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6751), DataFormatTypes.COLUMNS, typeof(SimWorldDefinition), false) },
				{ SimDataTypes.Location, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5996), DataFormatTypes.COLUMNS, typeof(SimLocationDefinition), false) },
				{ SimDataTypes.AIArchetype, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6301), DataFormatTypes.COLUMNS, typeof(SimAIArchitypeDefinition), false) },
				{ SimDataTypes.CharacterCurve, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8784), DataFormatTypes.JSON, typeof(SimGrowthCurveDefinition), false) },
				{ SimDataTypes.Talisman, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6988), DataFormatTypes.COLUMNS, typeof(SimTalismanDefinition), true) },
				{ SimDataTypes.Characters, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 6149), DataFormatTypes.COLUMNS, typeof(SimCharacterDefinition), true) },
				{ SimDataTypes.Battle, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8235), DataFormatTypes.COLUMNS, typeof(SimBattleDefinition), true) },
				{ SimDataTypes.BattleLine, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8911), DataFormatTypes.COLUMNS, typeof(SimBattleLineDefinition), false) },
				{ SimDataTypes.QuestBattle, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9619), DataFormatTypes.COLUMNS, typeof(SimQuestBattleDefinition), false) },
				{ SimDataTypes.TalismanBattleSet, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8062), DataFormatTypes.COLUMNS, typeof(SimTalismanBattleSetDefinition), false) },
				{ SimDataTypes.Costumes, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5145), DataFormatTypes.COLUMNS, typeof(SimCostumeDefinition), false) },
				{ SimDataTypes.Tutorial, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8582), DataFormatTypes.COLUMNS, typeof(SimTutorialDefinition), false) },

				{ SimDataTypes.AutomatedTests, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8759), DataFormatTypes.COLUMNS, typeof(SimBehaviourTreeDefinition), false) },

				{ SimDataTypes.Achievements, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7363), DataFormatTypes.COLUMNS, typeof(SimAchievementDefinition), false) },

				{ SimDataTypes.SlotExpansion, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9779), DataFormatTypes.COLUMNS, typeof(SimSlotExpansionDefinition), false) },

				{ SimDataTypes.DailyChallenges, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5389), DataFormatTypes.COLUMNS, typeof(SimDailyChallengesDefinition), false) },
				{ SimDataTypes.MissionChallenge, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9488), DataFormatTypes.COLUMNS, typeof(SimMissionChallengesDefinition), false) },
				{ SimDataTypes.AchievementChallenge, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8621), DataFormatTypes.COLUMNS, typeof(SimAchievementChallengeDefinition), false) },
				{ SimDataTypes.LoadingScreenData, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7106), DataFormatTypes.COLUMNS, typeof(SimLoadingScreenDataDefinition), false) },
				{ SimDataTypes.AsyncPVPPeriodRewardData, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9127), DataFormatTypes.COLUMNS, typeof(AsyncPVPPeriodRewardData), false) },
				{ SimDataTypes.AsyncPVPStreakModifierData, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7631), DataFormatTypes.COLUMNS, typeof(AsyncPVPStreakModifierData), false) },
				{ SimDataTypes.AsyncPVPVariable, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5998), DataFormatTypes.COLUMNS, typeof(SimVariableDefinition), false) },
				{ SimDataTypes.SacrificeVariables, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9917), DataFormatTypes.COLUMNS, typeof(SimVariableDefinition), false) },
				{ SimDataTypes.SacrificeTiers, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7238), DataFormatTypes.COLUMNS, typeof(SimSacrificeTierDefinition), false) },
				{ SimDataTypes.VortexTiers, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 7320), DataFormatTypes.COLUMNS, typeof(SimVortexTierDefinition), false) },
				{ SimDataTypes.LocationRewardMarker, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5224), DataFormatTypes.COLUMNS, typeof(SimLocationRewardMarkerDefinition), false) },
				{ SimDataTypes.QuestRedirectMapping, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9537), DataFormatTypes.COLUMNS, typeof(SimQuestRedirectMappingDefinition), false) },
				{ SimDataTypes.AsyncPVPFakeName, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9433), DataFormatTypes.COLUMNS, typeof(AsyncPVPFakeName), false) },
				{ SimDataTypes.BattleLineEffectTuning, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 8087), DataFormatTypes.COLUMNS, typeof(SimBattleLineEffectTuning), false) },
				{ SimDataTypes.IntervalReward, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 5858), DataFormatTypes.COLUMNS, typeof(SimIntervalRewardDefinition), false) },
				{ SimDataTypes.OfferPack, new DataFormat(AuthenticatePhotonClientResponse.StopAllConnections("", 9230), DataFormatTypes.COLUMNS, typeof(SimOfferPackDefinition), false) },
			};
		}

		#region SimData Retrieval and Static Methods
		/// <summary>
		/// Resets the static variables associated with this class
		/// </summary>
		public static void ResetStaticVariables() {
			// Replaces the whole table, so anything holding an old DataFormat keeps the old
			// instance.
			dataFiles = GetDataFiles();
		}

		/// <summary>
		/// Direct double indexer. It throws KeyNotFoundException if the type has no wrapper or the
		/// version was never loaded, unlike the TryGetValue-based getters below.
		/// </summary>
		public Dictionary<int, SimTunableObject> GetAllTunableObjectsOfType(SimDataTypes dataType, int dataVersion = defaultDataVersion) {
			return this.simTunableObjectDictionaryBySDTByVersion[dataType].SimData[dataVersion];
		}

		// allVersions: the objects of every data version, a later version's object over an earlier one's.
		public Dictionary<int, SimTunableObject> GetAllTunableObjectsOfType(SimDataTypes dataType, bool allVersions) {
			if (!allVersions) {
				return this.GetAllTunableObjectsOfType(dataType, defaultDataVersion);
			}
			Dictionary<int, SimTunableObject> all = new Dictionary<int, SimTunableObject>();
			// Versions are visited in ascending order and each id is overwritten as it recurs, so
			// the highest version wins. For example, id 5 in versions 1 and 3 yields the version 3
			// object. The result is a new dictionary, so editing it does not change the store.
			foreach (KeyValuePair<int, Dictionary<int, SimTunableObject>> version in this.simTunableObjectDictionaryBySDTByVersion[dataType].SimData.OrderBy(x => x.Key)) {
				foreach (KeyValuePair<int, SimTunableObject> kvp in version.Value) {
					all[kvp.Key] = kvp.Value;
				}
			}
			return all;
		}

		public SimTunableObject GetTunableObjectOfType(SimDataTypes dataType, long id, bool allVersions) {
			if (!allVersions) {
				// The long id is cast to int before lookup, so it must fit in int range. This path
				// reports an error on a miss, while the all-versions path below returns null
				// without logging.
				return this.GetTunableObjectOfType(dataType, (int)id, defaultDataVersion);
			}
			SimTunableObject sto = null;
			// Builds the full merged dictionary for the type on every call just to look up one id.
			this.GetAllTunableObjectsOfType(dataType, true).TryGetValue((int)id, out sto);
			return sto;
		}

		/// <summary>
		/// Flattens every version's objects, so an id present in two versions appears twice. This
		/// suits callers that index by name and version, not by id.
		/// </summary>
		private IEnumerable<SimTunableObject> GetAllVersionsOfTunableObjectsOfType(SimDataTypes dataType) {
			return this.simTunableObjectDictionaryBySDTByVersion[dataType].SimData.Values.SelectMany(x => x.Values);
		}

		public SimItemDefinition GetDatabaseSimItemDefinition(int itemDefId, int dataVersion = defaultDataVersion) {
			// A type with no objects for dataVersion is reported and skipped, and the search moves
			// on to the next type. A type missing from the store entirely throws at the indexer.
			for (int i = 0; i < databaseSimDataTypes.Length; ++i) {
				Dictionary<int, SimTunableObject> tempDictionary = null;
				SimTunableObject tunableObject = null;
				
				if (this.simTunableObjectDictionaryBySDTByVersion[databaseSimDataTypes[i]].SimData.TryGetValue(dataVersion, out tempDictionary)) {
					if (tempDictionary.TryGetValue(itemDefId, out tunableObject)) {
						// The first type holding the id ends the search even if the object is not
						// a SimItemDefinition, in which case null is returned without checking
						// later types.
						return tunableObject as SimItemDefinition;
					}
				} else {
					GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 7440));
				}
			}

			return null;
		}

		/// <summary>
		/// Checks Characters before Talisman for the given version and returns null without logging
		/// when neither holds the id. As above, a wrong runtime type yields null.
		/// </summary>
		public SimItemUpgradeableDefinition GetSimItemUpgradeableDefinition(int itemDefId, int dataVersion = defaultDataVersion) {
			Dictionary<int, SimTunableObject> tempDictionary = null;
			SimTunableObject tunableObject = null;
			if (this.simTunableObjectDictionaryBySDTByVersion[SimDataTypes.Characters].SimData.TryGetValue(dataVersion, out tempDictionary)) {
				if (tempDictionary.TryGetValue(itemDefId, out tunableObject)) {
					return tunableObject as SimItemUpgradeableDefinition;
				}
			}

			if (this.simTunableObjectDictionaryBySDTByVersion[SimDataTypes.Talisman].SimData.TryGetValue(dataVersion, out tempDictionary)) {
				if (tempDictionary.TryGetValue(itemDefId, out tunableObject)) {
					return tunableObject as SimItemUpgradeableDefinition;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null and reports the type and id when the version or id is absent. The type
		/// itself must have a wrapper, or the indexer throws.
		/// </summary>
		public SimTunableObject GetTunableObjectOfType(SimDataTypes dataType, int id, int dataVersion = defaultDataVersion) {
			Dictionary<int, SimTunableObject> tempDictionary = null;
			SimTunableObject sto = null;

			if (this.simTunableObjectDictionaryBySDTByVersion[dataType].SimData.TryGetValue(dataVersion, out tempDictionary)) {
				tempDictionary.TryGetValue(id, out sto);
			}

			if (sto == null) {
				GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 9117) + dataType.ToString() + AuthenticatePhotonClientResponse.StopAllConnections("", 8491) + id);
			}

			return sto;
		}

		/// <summary>
		/// Always reads data version 1. A missing id is reported by GetTunableObjectOfType, while
		/// an object of another type returns null silently.
		/// </summary>
		public T GetEventBehaviour<T>(SimDataTypes dt, int id, bool clone = true) where T : SimEventBehaviour {
			SimTunableObject sto = this.GetTunableObjectOfType(dt, id, defaultDataVersion);
			T eb = sto as T;

			if (eb == null) {
				return null;
			}
			// By default the caller gets the result of Clone cast back to T, so edits do not touch
			// the stored instance. Pass clone false to share the stored object.
			return clone ? (T)eb.Clone() : eb;
		}
		#endregion

		#region Loading and Saving SIM Data
		/// <summary>
		/// Only asks the file manager to preload the file at RelativeDirectory plus filename.
		/// Nothing is parsed into the store until Load or LoadAll runs.
		/// </summary>
		public void Preload(SimDataTypes type) {
			DataFormat df = dataFiles[type];
			df.PreloadData(this.fileManager);
		}
		public void PreloadAll() {
			foreach (KeyValuePair<SimDataTypes, DataFormat> kvp in dataFiles) {
				Preload(kvp.Key);
			}
		}

		/// <summary>
		/// Loads the data for the specified tunable object type.
		/// </summary>
		public void Load(SimDataTypes type) {
			DataFormat df = dataFiles[type];
			// Parses directly into the shared store without clearing it first, so loading a type
			// twice overwrites same id and version entries and keeps others.
			df.ProcessData(this.fileManager, this.simTunableObjectDictionaryBySDTByVersion, type, this);
		}

		/// <summary>
		/// Yields one file-cache step per table entry, leaving parsing to a later load.
		/// </summary>
		public IEnumerator PreloadAllCoroutine() {
			foreach (KeyValuePair<SimDataTypes, DataFormat> kvp in dataFiles) {
				yield return this.fileManager.CachedFileCoroutine(SimDataManager.RelativeDirectory + kvp.Value.filename);
			}
		}

		/// <summary>
		/// Each iteration waits for the coroutine file load, then parses with ProcessData, which
		/// reads the file through fileManager.LoadCSV.
		/// </summary>
		public IEnumerator LoadAllCoroutine() {
			foreach (KeyValuePair<SimDataTypes, DataFormat> kvp in dataFiles) {
				DataFormat df = kvp.Value;
				string csvText = null;

				yield return this.fileManager.LoadCSVCoroutine(SimDataManager.RelativeDirectory + df.filename, value => csvText = value);

				df.ProcessData(this.fileManager, this.simTunableObjectDictionaryBySDTByVersion, kvp.Key, this);
			}
			// These three holders are initialised once all files are parsed. This method does not
			// reset the store, initialise AIGlobalVars or build the indexes that LoadAll builds.
			GlobalVars.Initialize(this);
			APVPVars.Initialize(this);
			SacrificeVars.Initialize(this);
		}

		/// <summary>
		/// Loads all sim data into the data manager
		/// </summary>
		public void LoadAll() {
			// Clears every loaded id map first, so objects removed from files do not survive a
			// reload. Wrappers and version keys stay in place.
			this.ResetAllDictionaries();

			// Add data to dictionary map
			foreach (KeyValuePair<SimDataTypes, DataFormat> kvp in dataFiles) {
				Load(kvp.Key);
			}

			// The variable holders receive this manager only after every file is parsed, so they
			// can read any type.
			GlobalVars.Initialize(this);
			APVPVars.Initialize(this);
			SacrificeVars.Initialize(this);
			AIGlobalVars.Initialize(this);

			// Build fast accesss structures from data
			BuildLootTableIndex();
			// Every index below reads the loaded store, so all of them must run after the load
			// loop, and each one replaces its previous instance.
			BuildDropInfoIndex();
			BuildQuestProgressionIndex();
			BuildEchoIndex();
			BuildSlotExpansionIndex();
			// The three battle indexes and the effect summary index each load themselves from this
			// manager. They run after the echo and slot indexes but depend on nothing else built
			// here.
			this.BattleIndex.Load(this);
			this.BattleLineIndex.Load(this);
			this.QuestBattleIndex.Load(this);

			this.EffectBundleSummaryIndex.Load(this);

			// Needs both Effects and BattleLineEffectTuning loaded, which the earlier loop
			// ensures.
			this.LoadBattleLineTuning();

			// Called last, after every file has been processed through the file manager.
			this.fileManager.ClearMap();
		}

		/// <summary>
		/// Feeds every version of the battle line effect tunings, together with version 1 Effects
		/// only, into BattleLineTunableEffectIndex.
		/// </summary>
		private void LoadBattleLineTuning() {
			IEnumerable<SimBattleLineEffectTuning> effectTunings = this.GetAllVersionsOfTunableObjectsOfType(SimDataTypes.BattleLineEffectTuning).Cast<SimBattleLineEffectTuning>();

			// The Cast above is lazy and throws on any non-SimBattleLineEffectTuning entry when
			// the index enumerates it.
			Dictionary<int, SimTunableObject> allEffects = this.GetAllTunableObjectsOfType(SimDataTypes.Effects);

			this.BattleLineTunableEffectIndex.Load(effectTunings, allEffects);
		}
		#endregion

		#region Getters
		/// <summary>
		/// Sets the new SimTunableObject's id based on the max id currently associated with the same SimDataTypes. This ensures the new id will be unique.
		/// </summary>
		public void SetNewId(SimTunableObject sto, int dataVersion = defaultDataVersion) {
			//Keep the first x numbers the same, and find the next available one. i.e. (1000, 1001 -> 1002) or (2000, 2074, 2105, 2666 -> 2667)
			int dataTypeBase = SimDataDefinition.GetDataBaseValue(sto);
			int newId = SimDataDefinition.GetDataBaseValue(sto);

			// Only ids of the given version that match the type base are considered. The indexer
			// throws if that version was never loaded.
			foreach (KeyValuePair<int, SimTunableObject> kvp in this.simTunableObjectDictionaryBySDTByVersion[sto.dataType].SimData[dataVersion]) {
				// The result is one past the largest matching id at or above the base, whatever
				// the visit order. For example, with base 1000 and keys 1003 then 1001, 1003
				// raises newId to 1004 and 1001 is skipped, giving 1004. With no matching keys the
				// id is the base itself.
				if (SimDataDefinition.IsCorrectType(kvp.Key, dataTypeBase) && kvp.Key >= newId) {
					newId = kvp.Key + 1;
				}
			}

			// Only the id is set. The object is not added to the store, so calling SetNewId twice
			// before adding it returns the same id.
			sto.id = newId;
		}

		/// <summary>
		/// Flattens every version of every loot table into a new list.
		/// </summary>
		public IList<SimLootGraphNodeDefinition> GetAllLootTables() {
			return _lootTableIndex.Values.SelectMany(x => x.LootTablesByVersion.Values).ToList();
		}

		public IList<SimLootGraphNodeDefinition> GetAllLootTableVersions(string lootTableName) {
			VersionedLootTable versionedLootTableEntry;
			// An unknown name yields a new empty list rather than null.
			if (!_lootTableIndex.TryGetValue(lootTableName, out versionedLootTableEntry)) {
				return new List<SimLootGraphNodeDefinition>(0);
			}
			return versionedLootTableEntry.LootTablesByVersion.Values.ToList();
		}

		public bool LootTableExists(string lootTableName) {
			return _lootTableIndex.ContainsKey(lootTableName);
		}

		/// <summary>
		/// Returns the highest version of the named table, or null for an unknown name or an entry
		/// with no versions.
		/// </summary>
		public SimLootGraphNodeDefinition GetLootTable(string name) {
			VersionedLootTable versionedLootTableEntry;
			if (!_lootTableIndex.TryGetValue(name, out versionedLootTableEntry)) {
				return null;
			}
			if (versionedLootTableEntry.LootTablesByVersion.Count == 0) {
				return null;
			}
			// Entries built by BuildLootTableIndex always hold at least one version, which is what
			// Max requires to avoid throwing.
			int maxVersion = versionedLootTableEntry.LootTablesByVersion.Max(x => x.Key);
			return versionedLootTableEntry.LootTablesByVersion[maxVersion];
		}

		public SimLootGraphNodeDefinition GetLootTable(string name, int version) {
			VersionedLootTable versionedLootTableEntry;
			// The IsNullOrEmpty check comes first because Dictionary.TryGetValue throws on a null
			// key.
			if (string.IsNullOrEmpty(name) || !_lootTableIndex.TryGetValue(name, out versionedLootTableEntry)) {
				return null;
			}

			SimLootGraphNodeDefinition lootTableNode;
			if (versionedLootTableEntry.LootTablesByVersion.TryGetValue(version, out lootTableNode)) {
				return lootTableNode;
			}
			// A version that is not present falls back to the highest version. For example, asking
			// for version 2 when only 1 and 3 exist returns version 3.
			int maxVersion = versionedLootTableEntry.LootTablesByVersion.Max(x => x.Key);
			return versionedLootTableEntry.LootTablesByVersion[maxVersion];
		}

		/// <summary>
		/// Looks up the loot table by id in the general store, not in the name index. A miss is
		/// reported and returns null, and the cast throws if the object is another type.
		/// </summary>
		public SimLootGraphNodeDefinition GetLootTable(int id, int version) {
			return (SimLootGraphNodeDefinition)this.GetTunableObjectOfType(SimDataTypes.LootTable, id, version);
		}

		public IList<string> GetBuffsAppliedByEffect(long id) {
			return this.EffectBundleSummaryIndex.GetBuffsAppliedByEffect(id);
		}

		public IList<string> GetDebuffsAppliedByEffect(long id) {
			return this.EffectBundleSummaryIndex.GetDebuffsAppliedByEffect(id);
		}

		public bool IsEffectDOT(long id) {
			return this.EffectBundleSummaryIndex.IsEffectDOT(id);
		}

		public IEnumerable<int> GetEffectIdsAppliedByAbility(long id) {
			return this.EffectBundleSummaryIndex.GetEffectIdsAppliedByAbility(id);
		}
		
		public List<SimEffectBehaviour> GetTunableEffectsForBattleLine(int battleLineId) {
			return this.BattleLineTunableEffectIndex.GetEffectTuningForBattleLine(battleLineId);
		}

		/// <summary>
		/// Uses data version 1 only. Quests and story quests share one name-keyed index.
		/// </summary>
		private void BuildQuestProgressionIndex() {
			Dictionary<int, SimTunableObject> allQuests = this.GetAllTunableObjectsOfType(SimDataTypes.Quest);
			Dictionary<int, SimTunableObject> allStoryQuests = this.GetAllTunableObjectsOfType(SimDataTypes.StoryQuest);

			// Capacity is presized to the combined count, since every quest and story quest adds
			// one entry.
			this.QuestIndex = new Dictionary<string, int>(allQuests.Count + allStoryQuests.Count);
			foreach (KeyValuePair<int, SimTunableObject> kvp in allQuests) {
				// Dictionary.Add throws ArgumentException on a repeated name, which also covers a
				// quest and a story quest that share a name.
				QuestIndex.Add(kvp.Value.name, kvp.Key);
			}

			foreach (KeyValuePair<int, SimTunableObject> kvp in allStoryQuests) {
				QuestIndex.Add(kvp.Value.name, kvp.Key);
			}

			Dictionary<int, SimTunableObject> allScripts = this.GetAllTunableObjectsOfType(SimDataTypes.ProgressionScript);
			// The as-cast stores null for a script object of another type. Add throws on a
			// repeated script name.
			this.ProgressionScriptsIndex = new Dictionary<string, SimProgressionScriptDefinition>(allScripts.Count);
			foreach (KeyValuePair<int, SimTunableObject> kvp in allScripts) {
				this.ProgressionScriptsIndex.Add(kvp.Value.name, kvp.Value as SimProgressionScriptDefinition);
			}
		}

		private void BuildLootTableIndex() {
			// Reads every version, so one name can gather several versioned entries.
			List<SimTunableObject> lootTables = this.GetAllVersionsOfTunableObjectsOfType(SimDataTypes.LootTable).ToList();
			_lootTableIndex = new Dictionary<string, VersionedLootTable>(lootTables.Count);

			foreach (SimTunableObject stoObject in lootTables) {
				int version = stoObject.version;
				string name = stoObject.name;

				VersionedLootTable versionedLootTableEntry;
				if (!_lootTableIndex.TryGetValue(name, out versionedLootTableEntry)) {
					versionedLootTableEntry = new VersionedLootTable();
					_lootTableIndex[name] = versionedLootTableEntry;
				}
				// Two objects with the same name and version leave the last one enumerated. The
				// cast throws if a LootTable object is not a SimLootGraphNodeDefinition.
				versionedLootTableEntry.LootTablesByVersion[version] = (SimLootGraphNodeDefinition)stoObject;
			}
		}

		/// <summary>
		/// Rebuilt from data version 1 on each call.
		/// </summary>
		private void BuildDropInfoIndex() {
			this.DropInfoIndex = new Dictionary<string, SimDropInfoDefinition>();

			Dictionary<int, SimTunableObject> allDropInfos = this.GetAllTunableObjectsOfType(SimDataTypes.DropInfo);

			foreach (KeyValuePair<int, SimTunableObject> kvp in allDropInfos) {
				// Add throws ArgumentException if two drop infos share a name, and the as-cast
				// stores null for a non-matching type.
				this.DropInfoIndex.Add(kvp.Value.name, kvp.Value as SimDropInfoDefinition);
			}
		}

		/// <summary>
		/// Collects the ids of version 1 echoes whose abilityPowerUp flag is set.
		/// </summary>
		private void BuildEchoIndex() {
			Dictionary<int, SimTunableObject> allEchoes = this.GetAllTunableObjectsOfType(SimDataTypes.Echoes);

			this.AbilitiesPowerUpEchoIndex = new HashSet<int>();
			foreach (KeyValuePair<int, SimTunableObject> kvp in allEchoes) {
				SimEchoDefinition echo = kvp.Value as SimEchoDefinition;
				// Objects that are not SimEchoDefinition are skipped.
				if (echo != null) {
					if (echo.abilityPowerUp) {
						this.AbilitiesPowerUpEchoIndex.Add(kvp.Key);
					}
				}
			}
		}

		/// <summary>
		/// Groups version 1 slot expansion definitions by slotType, widened to long for the key.
		/// </summary>
		private void BuildSlotExpansionIndex() {
			this.SlotExpansionIndex = new Dictionary<long, List<SimSlotExpansionDefinition>>();
			Dictionary<int, SimTunableObject> allSlotTypes = this.GetAllTunableObjectsOfType(SimDataTypes.SlotExpansion);

			foreach (SimTunableObject slotTypeStruct in allSlotTypes.Values) {
				SimSlotExpansionDefinition slotTypeDefinition = slotTypeStruct as SimSlotExpansionDefinition;

				List<SimSlotExpansionDefinition> list;
				// The first definition of a slot type creates its list, and later ones append to
				// it.
				if (!this.SlotExpansionIndex.TryGetValue((long)slotTypeDefinition.slotType, out list)) {
					list = new List<SimSlotExpansionDefinition>();
					this.SlotExpansionIndex.Add((long)slotTypeDefinition.slotType, list);
				}
				list.Add(slotTypeDefinition);
			}

			// Sort
			foreach (List<SimSlotExpansionDefinition> lL in this.SlotExpansionIndex.Values) {
				// Each list ends ascending by limitExpansion. List.Sort is unstable, so
				// definitions with equal limits may come out in any order.
				lL.Sort((a, b) => { return a.limitExpansion.CompareTo(b.limitExpansion); });
			}
		}
		#endregion

		#region Modifying
		/// <summary>
		/// Saves the specified data from memory to files, ruining the original data
		/// </summary>
		public void Save(SimDataTypes type, int dataVersion = defaultDataVersion) {
			// Hands only the chosen version of the type to SaveData. The indexer throws if that
			// version is absent.
			DataFormat df = dataFiles[type];
			df.SaveData(this.fileManager, type, this.simTunableObjectDictionaryBySDTByVersion[type].SimData[dataVersion]);
		}

		/// <summary>
		/// On a hit, sto is replaced through the ref parameter by the stored instance with the same
		/// id in dataVersion. It returns true whether or not a stored object was found.
		/// </summary>
		public bool ReadData(ref SimTunableObject sto, int dataVersion = defaultDataVersion) {
			SimTunableObject storedData = null;
			Dictionary<int, SimTunableObject> simTunableObjectDictionaryBySID = this.simTunableObjectDictionaryBySDTByVersion[sto.dataType].SimData[dataVersion];
			// The lookup uses the dataVersion parameter, while the add path below goes through
			// SimDataWrapper.Add, which files sto under its own version.
			if (simTunableObjectDictionaryBySID.TryGetValue(sto.id, out storedData)) {
				sto = storedData;
			}
			else {
				GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 8409) + sto.id + AuthenticatePhotonClientResponse.StopAllConnections("", 5699) + sto.GetType().FullName);

				// After a generateCOLUMNS after a record has been deleted, we may need to add these onto our dictionary
				if (SimDataDefinition.IsCorrectType(sto)) {
					SimDataWrapper simDataWrapper;
					// Creates a wrapper if the type has none, so the object can still be stored.
					if (!this.simTunableObjectDictionaryBySDTByVersion.TryGetValue(sto.dataType, out simDataWrapper)) {
						simDataWrapper = new SimDataWrapper();
						this.simTunableObjectDictionaryBySDTByVersion[sto.dataType] = simDataWrapper;
					}

					// Overwrites any entry with the same version and id.
					simDataWrapper.Add(sto);
				}
			}
			return true;
		}

		/// <summary>
		/// Clears the id maps but keeps every wrapper and version key, so later lookups for a known
		/// type and version find empty maps instead of throwing.
		/// </summary>
		public void ResetAllDictionaries() {
			foreach (SimDataWrapper wrapper in this.simTunableObjectDictionaryBySDTByVersion.Values) {
				foreach (Dictionary<int, SimTunableObject> data in wrapper.SimData.Values) {
					data.Clear();
				}
			}
		}
		/// <summary>
		/// Throws KeyNotFoundException if the type or version was never loaded.
		/// </summary>
		public void ResetDictionary(SimDataTypes dataType, int dataVersion = defaultDataVersion) {
			this.simTunableObjectDictionaryBySDTByVersion[dataType].SimData[dataVersion].Clear();
		}

		/// <summary>
		/// Looks up the map by sto.version, not by the dataVersion argument.
		/// </summary>
		public void UpdateData(SimTunableObject sto, int dataVersion = defaultDataVersion) {
			// Update the data at the sto's id
			SimTunableObject storedData = null;
			// The indexer throws if the type or sto.version has no map yet, so the add branch
			// below only runs for an existing version map.
			Dictionary<int, SimTunableObject> simTunableObjectDictionaryBySID = this.simTunableObjectDictionaryBySDTByVersion[sto.dataType].SimData[sto.version];
			if (simTunableObjectDictionaryBySID.TryGetValue(sto.id, out storedData)) {
				simTunableObjectDictionaryBySID[sto.id] = sto;
			}
			// Add STO to data structure if it does not already exist
			else if (SimDataDefinition.IsCorrectType(sto)) {
				// Objects that fail IsCorrectType are not stored, and nothing is reported.
				this.simTunableObjectDictionaryBySDTByVersion[sto.dataType].Add(sto);
			}
		}

		/// <summary>
		/// Updates the store, then saves the object's type at the default version.
		/// </summary>
		public bool WriteData(SimTunableObject sto) {
			// Update the data at the sto's id
			UpdateData(sto);
			do {
				Save(sto.dataType);
			} while (false);
			return true;
		}
		#endregion

		#region SimDataWrapper Class
		/// <summary>
		/// Holds one data type's objects as a version to id to object map.
		/// </summary>
		private class SimDataWrapper {
			[Include]
			internal Dictionary<int, Dictionary<int, SimTunableObject>> SimData;

			internal SimDataWrapper() {
				this.SimData = new Dictionary<int, Dictionary<int, SimTunableObject>>();
			}

			/// <summary>
			/// Files the object under its own version and id, creating the version's map on first
			/// use.
			/// </summary>
			internal void Add(SimTunableObject simTunableObject) {
				Dictionary<int, SimTunableObject> simTunableObjectDictionaryBySID;
				// A new version map starts with room for 200 entries to limit rehashing during a
				// file load.
				if (!this.SimData.TryGetValue(simTunableObject.version, out simTunableObjectDictionaryBySID)) {
					simTunableObjectDictionaryBySID = new Dictionary<int, SimTunableObject>(200);
					this.SimData[simTunableObject.version] = simTunableObjectDictionaryBySID;
				}
				// Indexer assignment, so a repeated id within a version replaces the earlier
				// object instead of throwing.
				simTunableObjectDictionaryBySID[simTunableObject.id] = simTunableObject;
			}
		}
		#endregion

		#region DataFormat Class
		// Contains data relevant to how data will be represented in csv and how to convert it to a dictionary.
		private partial class DataFormat {
			/// <summary>
			/// Path relative to SimDataManager.RelativeDirectory.
			/// </summary>
			public string filename;
			public Type primitiveType;
			/// <summary>
			/// When true, ProcessCSV stores only objects that pass SimDataDefinition.IsCorrectType
			/// and reports the rest. ProcessJson never checks it.
			/// </summary>
			public bool validateId;

			/// <summary>
			/// The objectType argument is kept in the primitiveType field.
			/// </summary>
			public DataFormat(string filename, DataFormatTypes formatType, Type objectType, bool validateId = true) {
				this.filename = filename;
				this.formatType = formatType;
				this.primitiveType = objectType;
				this.validateId = validateId;
			}

			/// <summary>
			/// Returns the shared ReflectionCache.Instance. ProcessCSV reaches the same cache
			/// through both this property and the Instance property.
			/// </summary>
			public ReflectionCache ReflectionCacheEditor {
				get {
					return ReflectionCache.Instance;
				}
			}

			/// <summary>
			/// In csvData the first index selects the field and the second selects the record, so
			/// the rows variable holds the field count and the loop below walks records.
			/// </summary>
			private void ProcessJson(string csvText, Dictionary<SimDataTypes, SimDataWrapper> simTunableObjectDictionaryBySID, SimDataTypes dataType, SimDataManager dataManager) {
				// Data should be formatted like: id, typeName, jsonSerializedObject
				// Data could also be formatted like: id, version, typeName, jsonSerializedObject
				string[,] csvData = CSVReader.ReadCSV(csvText);
				// Length is the total element count, so an array with no cells adds nothing.
				if (csvData.Length <= 0) {
					return;
				}

				int rows = csvData.GetLength(0);
				int columns = csvData.GetLength(1);

				// The two layout checks are exclusive. With three fields no version is assigned,
				// and with four fields the second field is the version.
				if (rows == numberOfDataColumns) {
					// Each record whose first field parses as an int is read. Others, such as a
					// header, are skipped without a message.
					for (int row = 0; row < columns; ++row) {
						int id = -1;

						// Test row[0] to ensure it is the id.
						if (int.TryParse(csvData[0, row], out id)) {
							// Parse out the other two fields and serialize
							string typeName = csvData[1, row];
							// Escape sequences are substituted before JSON.Load parses the text.
							string jsonSerializedTunableObject = ConvertEscapeChars.Substitute(csvData[2, row]);

							// The concrete type comes from the record's own type name, so one file
							// can mix subclasses. A type name the cache does not know skips the
							// record silently.
							ReflectionCache.TypeEntry outValue = ReflectionCache.Instance.GetTypeEntry(typeName);
							if (outValue != null) {
								// Parsing happens outside the try, so malformed JSON surfaces as
								// the parser's own exception.
								Variant jsonObject = JSON.Load(jsonSerializedTunableObject);
								try {
									SimTunableObject stoObject = (SimTunableObject)JSON.MakeFromType(jsonObject, outValue.type);
									stoObject.DataManager = dataManager;

									// The id from the first field overrides any id in the JSON.
									// DataManager is set before Add, which files the object by its
									// version.
									stoObject.id = id;

									if (!simTunableObjectDictionaryBySID.ContainsKey(dataType)) {
										simTunableObjectDictionaryBySID[dataType] = new SimDataWrapper();
									}
									simTunableObjectDictionaryBySID[dataType].Add(stoObject);
								}
								catch (Exception e) {
									// A failed conversion is reported with the id and both type
									// names, using the inner exception's message when there is
									// one. It is then rethrown, which aborts the rest of the file.
									string exceptionMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 5217) + id + AuthenticatePhotonClientResponse.StopAllConnections("", 5647) + outValue.type + AuthenticatePhotonClientResponse.StopAllConnections("", 6758) + typeName + AuthenticatePhotonClientResponse.StopAllConnections("", 9163) + (e.InnerException != null ? e.InnerException.Message : e.Message);
									GARLETORDebug.LogError(exceptionMsg);
									throw new Exception(exceptionMsg);
								}
							}
						}
					}
				}
				// Same steps as the three-field layout, with the version taken from the second
				// field.
				if (rows == numberOfDataColumnsWithVersion) {
					for (int row = 0; row < columns; ++row) {
						int id = -1;

						// Test row[0] to ensure it is the id.
						if (int.TryParse(csvData[0, row], out id)) {
							// Parse out the other fields and serialize
							int version = int.Parse(csvData[1, row]);
							// The int.Parse above runs outside the try, so a non-numeric version
							// throws FormatException for the whole file.
							string typeName = csvData[2, row];
							string jsonSerializedTunableObject = ConvertEscapeChars.Substitute(csvData[3, row]);

							ReflectionCache.TypeEntry outValue = ReflectionCache.Instance.GetTypeEntry(typeName);
							if (outValue != null) {
								Variant jsonObject = JSON.Load(jsonSerializedTunableObject);
								try {
									SimTunableObject stoObject = (SimTunableObject)JSON.MakeFromType(jsonObject, outValue.type);
									// The version is set before Add, because SimDataWrapper.Add
									// files the object under its version.
									stoObject.version = version;

									stoObject.DataManager = dataManager;

									stoObject.id = id;

									if (!simTunableObjectDictionaryBySID.ContainsKey(dataType)) {
										simTunableObjectDictionaryBySID[dataType] = new SimDataWrapper();
									}
									simTunableObjectDictionaryBySID[dataType].Add(stoObject);
								}
								catch (Exception e) {
									string exceptionMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 8072) + id + AuthenticatePhotonClientResponse.StopAllConnections("", 9571) + outValue.type + AuthenticatePhotonClientResponse.StopAllConnections("", 8136) + typeName + AuthenticatePhotonClientResponse.StopAllConnections("", 6345) + (e.InnerException != null ? e.InnerException.Message : e.Message);
									GARLETORDebug.LogError(exceptionMsg);
									throw new Exception(exceptionMsg);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Column 0 of each row is a member name, and every later column is one object whose
			/// values sit in that row. For example, rows "id,1001,1002" and "name,a,b" produce two
			/// objects with ids 1001 and 1002.
			/// </summary>
			private void ProcessCSV(string csvText, Dictionary<SimDataTypes, SimDataWrapper> simTunableObjectDictionaryBySID, SimDataTypes dataType, SimDataManager dataManager) {
				string[,] csvData = CSVReader.ReadCSV(csvText);
				// Returns without adding anything when the array has no cells.
				if (csvData.Length <= 0) {
					return;
				}
				int rows = csvData.GetLength(0);
				int columns = csvData.GetLength(1);

				// The columns iterate over each of the SimTunableObjects
				for (int column = 1; column < columns; ++column) {
					// The type entry comes from primitiveType, not from the data, so every column
					// builds the same type. A type the cache cannot resolve skips every column.
					ReflectionCache.TypeEntry outValue = ReflectionCacheEditor.GetTypeEntry(primitiveType);
					if (outValue == null) {
						continue;
					}
					object instance = null;
					// Only types with a default constructor can be built. Other cases are reported
					// and the column is skipped.
					if (outValue.InvokeDefaultConstructor != null) {
						instance = outValue.InvokeDefaultConstructor();
						if (instance == null) {
							GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 9432));
							// Likely reflection error (could not bind to method)
							continue;
						}
					} else {
						if (outValue.primitiveType == PrimitiveType.None) {
							GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 7154));
							// Primitive but constructed in some bad way,
							continue;
						} else {
							// this makes some assumptions about our constructors, nb it does not support generic sto types like <SimEventBehaviour, long>
							GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 5282));
							continue;
						}
					}

					// Assignments (Reflection code)
					// Rows will be sets of key value pairs (name, value)
					// Populate one SimTunableObject based on the data in a column
					for (int row = 0; row < rows; ++row) {
						// Every row is tried, including the one holding the id. Names that are not
						// members of the type, such as a blank or an unknown header, are skipped.
						string key = csvData[row, 0];

						ReflectionCache.MemberEntry outValue2 = null;
						outValue.membersByName.TryGetValue(key, out outValue2);

						if (outValue2 == null) {
							// Does not exist in Type
							continue;
						}
						// The member's own type decides how the cell string is converted.
						ReflectionCache.TypeEntry outValue3 = ReflectionCache.Instance.GetTypeEntry(outValue2.type);

						object obj = null;
						try {
							// A conversion failure is reported and obj stays null, so the member
							// keeps its default value and the null branch below reports it again.
							obj = outValue3.ConstructPrimitiveType(csvData[row, column]);
						}
						catch {
							GARLETORDebug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 7458), columns, key, (instance as SimTunableObject).id, obj, instance.GetType().Name));
						}

						// Only non-null converted values are assigned.
						if (obj != null) {
							outValue2.SetValue(instance, obj);
						} else {
							GARLETORDebug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 5195), columns, key, (instance as SimTunableObject).id, obj, instance.GetType().Name));
						}
					}

					// Objects are stored only after every row has been applied, so the id used for
					// filing comes from the file's id row.
					SimTunableObject stoObject = instance as SimTunableObject;
					if (stoObject != null) {
						// With validation on, objects failing IsCorrectType are reported and
						// dropped, and DataManager is set only on stored objects.
						if (this.validateId) {
							if (SimDataDefinition.IsCorrectType(stoObject)) {
								if (!simTunableObjectDictionaryBySID.ContainsKey(dataType)) {
									simTunableObjectDictionaryBySID[dataType] = new SimDataWrapper();
								}
								simTunableObjectDictionaryBySID[dataType].Add(stoObject);
								stoObject.DataManager = dataManager;
							}
							else {
								GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 9366) + instance.ToString());
							}
						}
						else {
							// Without validation every constructed SimTunableObject is stored.
							if (!simTunableObjectDictionaryBySID.ContainsKey(dataType)) {
								simTunableObjectDictionaryBySID[dataType] = new SimDataWrapper();
							}
							simTunableObjectDictionaryBySID[dataType].Add(stoObject);
							stoObject.DataManager = dataManager;
						}
					}
					else {
						GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 7500) + instance.ToString());
					}
				}
			}

			public void PreloadData(SimFileManager fileManager) {
				fileManager.PreloadFile(SimDataManager.RelativeDirectory + filename);
			}

			/// <summary>
			/// Reads the whole file as text and parses it into the store according to formatType.
			/// </summary>
			public void ProcessData(SimFileManager fileManager, Dictionary<SimDataTypes, SimDataWrapper> simTunableObjectDictionaryBySID, SimDataTypes dataType, SimDataManager dataManager) {
				// Uses the synchronous LoadCSV even when called from LoadAllCoroutine.
				string csvText = fileManager.LoadCSV(SimDataManager.RelativeDirectory + filename);
				if (!string.IsNullOrEmpty(csvText)) {
					// A formatType other than JSON or COLUMNS matches no case and loads nothing.
					switch (formatType) {
						case DataFormatTypes.JSON:
							ProcessJson(csvText, simTunableObjectDictionaryBySID, dataType, dataManager);
							break;
						case DataFormatTypes.COLUMNS:
							ProcessCSV(csvText, simTunableObjectDictionaryBySID, dataType, dataManager);
							break;
					}
				}
				else {
				  // Null or empty text is reported with the full path, and the type keeps whatever
				  // it held before.
				  GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 7974) + SimDataManager.RelativeDirectory + filename);
				}
			}

			private void SaveJsonData(SimFileManager fileManager, SimDataTypes dataType, Dictionary<int, SimTunableObject> simTunableObjectDictionaryBySID) {

			}

			/// <summary>
			/// Writes nothing for either layout. The COLUMNS case only reports an error, and other
			/// formats fall through to the default case.
			/// </summary>
			public void SaveData(SimFileManager fileManager, SimDataTypes dataType, Dictionary<int, SimTunableObject> simTunableObjectDictionaryBySID) {
				switch (this.formatType) {
					case DataFormatTypes.COLUMNS:
						// This would delete the data in the file, and recreate it.
						// This is very destructive. Leaving this alone.
						GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 6557));
						break;
					default:
						break;
				}
			}
		}
		#endregion
	}
}
