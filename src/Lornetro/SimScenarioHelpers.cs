/*
 * Loads and writes the text data files behind the simulation, and serializes a battle scenario to
 * and from a binary stream. SimFileManager pulls text assets through a LoadingAirLock into a map
 * keyed by file name. LoadCSV and LoadCSVCoroutine hand that text to callers, and SaveCSV writes
 * text back under the application data path. SimScenarioData nests challengers, each holding
 * battle formations, each holding character defs, and every level has a Save with a matching Load
 * or reading constructor. The read and write sides must consume the same fields in the same order
 * and widths, because only the list counts describe the stream's layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml.Serialization;
using JalleMex;
using static JalleMex.ResourceLoader;

namespace Lornetro
{
	public class SimFileManager 
	{   
		/// <summary>
		/// Counts files requested but not yet handed to OnFileLoadedHandler; IsDoneLoading reports
		/// true when it is back at zero.
		/// </summary>
		private int preloadCounter;
		/// <summary>
		/// Maps each requested file name to its loaded text asset; LoadCSV only finds entries that
		/// PreloadFile put here.
		/// </summary>
		private Dictionary<string, TextAsset> filePathToDataMap = new Dictionary<string, TextAsset>();
		private LoadingAirLock airLock = new LoadingAirLock("SimFileManager");
		
		public bool IsDoneLoading
		{
			get { return (this.preloadCounter == 0); }
		}
		
		private void OnLoadAction(string path, UnityEngine.Object obj)
		{
		}
		
		/// <summary>
		/// Only names the asset dictionary knows are loaded; others are ignored without logging,
		/// and LoadCSV later logs them as unloadable. The air lock returns the asset synchronously
		/// and the handler runs before the increment, so one call leaves the counter where it was:
		/// 0 goes to -1 and back to 0.
		/// </summary>
		public void PreloadFile(string filename)
		{
			if (AssetsDictionary.Instance.GetBundleElementByString(filename) != null)
			{
				this.OnFileLoadedHandler(filename, this.airLock.GetAsset(filename));
				
				this.preloadCounter++;
			}
		}
			
		private void OnFileLoadedHandler(string path, UnityEngine.Object obj)
		{
			if (this == null)
				return;
				
			// The as cast stores null for an asset that is not a TextAsset, and a repeated path
			// overwrites the earlier entry.
			this.filePathToDataMap[path] = obj as TextAsset;
			this.preloadCounter--;
		}
		
		/// <summary>
		/// Drops the map and disposes the air lock; LoadCSVCoroutine checks for the resulting null
		/// map before it looks up a file.
		/// </summary>
		public void ClearMap()
		{
			this.filePathToDataMap = null;
			
			this.airLock.Dispose();
			this.airLock = null;
		}		
		
		/// <summary>
		/// Returns the cached text for a preloaded file, or logs an error and returns null when the
		/// name was never preloaded; nothing is read from disk here.
		/// </summary>
		public virtual string LoadCSV(string filename)
		{
			string resultText = null;

			// Read from core data
			TextAsset textAsset = null;

			if (filePathToDataMap.ContainsKey(filename))
			{
				textAsset = filePathToDataMap[filename];
				resultText = textAsset.text;
			}
			
			// Parse input
			if (resultText != null)
			{
				// Reading the whole string back through a StringReader yields the same text, and
				// that text is what gets returned.
				StringReader reader = new StringReader(resultText);
				if (reader != null)
				{
					resultText = reader.ReadToEnd();
					reader.Close();
				}
			}
			else
			{
				GARLETORDebug.LogError("CANNNOT LOAD FILE: " + filename);
			}
			return resultText;
		}
		
		/// <summary>
		/// Preloads on the first step and then yields once; the load itself finishes before the
		/// yield.
		/// </summary>
		public System.Collections.IEnumerator CachedFileCoroutine(string filename)
		{
			this.PreloadFile(filename);
			yield return null;
		}
		
		/// <summary>
		/// When the file is already cached, skips the preload and the one-frame yield, then calls
		/// onLoaded with LoadCSV's result, which is null if the file could not be found.
		/// </summary>
		public System.Collections.IEnumerator LoadCSVCoroutine(string filename, Action<string> onLoaded)
		{
			if (this.filePathToDataMap == null || !this.filePathToDataMap.ContainsKey(filename))
			{
				this.PreloadFile(filename);
				yield return null;
			}
			onLoaded(this.LoadCSV(filename));
		}
       
        public virtual void SaveCSV(string filename, string data)
        {
			// The target is the fixed DataScripts folder under Application.dataPath. That folder
			// must already exist, since FileStream does not create directories.
			string combinedPath = Application.dataPath + System.IO.Path.DirectorySeparatorChar + "WaterBoatResources/DataScripts" + System.IO.Path.DirectorySeparatorChar + filename;

            // FileMode.Create replaces any existing file, so each save overwrites the whole file.
            using (var writeStream = new System.IO.FileStream(combinedPath, System.IO.FileMode.Create))
            {
				// Encode to the "UTF-8" format and then Write the data to disk.
                byte[] buffer = System.Text.UTF8Encoding.UTF8.GetBytes(data);
                writeStream.Write(buffer, 0, buffer.Length);
                writeStream.Close();
            }
        }
	}
	
	public partial class SimScenarioData
	{
		/// <summary>
		/// One combatant in a formation: its character definition, talismans and AI archetype, plus
		/// position settings copied from a battle line definition.
		/// </summary>
		public class BattleCharacterDef
		{
			public List<SimTalismanDefinition> talismanDefinitionList = new List<SimTalismanDefinition>();
			public SimAIArchitypeDefinition aiArchetype = null;
			public SimCharacterDefinition characterDefinition = null;
			
			// costume pieces: lets us restore visual appearance and custom fx
			public long[] costumePartIds = null;
			
			public int attackOrder = 0;
			public int locatorPosition = 0;
			
			public bool isBoss = false;
			public bool hasImmunity = false;
			
			public int battleLineDefId = 0;
		
			
			public BattleCharacterDef() {}
			
			/// <summary>
			/// A null battleLineDefinition is replaced by a fresh default one, so attack order,
			/// locator position, the boss and immunity flags and the battle line id take that
			/// object's defaults.
			/// </summary>
			public BattleCharacterDef(SimCharacterDefinition cd, List<SimTalismanDefinition> tdlist, SimAIArchitypeDefinition aiArchetype = null,
				SimBattleLineDefinition battleLineDefinition = null, long[] costumePartIds = null)
			{
				battleLineDefinition = battleLineDefinition ?? new SimBattleLineDefinition();
				this.characterDefinition = cd;
				this.talismanDefinitionList = tdlist;
				this.aiArchetype = aiArchetype;
				this.attackOrder = battleLineDefinition.attackOrder;
				this.locatorPosition = battleLineDefinition.locatorPosition;
				this.costumePartIds = costumePartIds;
				this.isBoss = battleLineDefinition.isBoss;
				this.hasImmunity = battleLineDefinition.hasImmunity;
				this.battleLineDefId = battleLineDefinition.id;
			}
			
			/// <summary>
			/// Writes the character id and level, then the eight ability levels, attack order and
			/// locator as single bytes, the battle line id, the boss and immunity flags, the
			/// talisman count with its ids, and the AI archetype id. Load reads the abilities back
			/// as SimAbilityIndex.ABILITY_MAX values, so the order here must match that enum.
			/// Costume part ids are not written, so a loaded def has null there.
			/// </summary>
			public virtual void Save(BinaryWriter bw)
			{
				bw.Write(characterDefinition.id);
				bw.Write(characterDefinition.level);
				bw.Write(characterDefinition.basicAbilityPastLevel);
				bw.Write(characterDefinition.basicAbilityPresentLevel);
				bw.Write(characterDefinition.basicAbilityFutureLevel);
				bw.Write(characterDefinition.energyAbilityPastLevel);
				bw.Write(characterDefinition.energyAbilityPresentLevel);
				bw.Write(characterDefinition.energyAbilityFutureLevel);
				bw.Write(characterDefinition.specialAbility_1Level);
				bw.Write(characterDefinition.passiveEffectLevel);
				// A byte cast keeps only the low 8 bits, so an attack order of 300 would be stored
				// as 44.
				bw.Write((byte)this.attackOrder);
				bw.Write((byte)this.locatorPosition);
				bw.Write(this.battleLineDefId);
				bw.Write(this.isBoss);
				bw.Write(this.hasImmunity);
				
				// write our talismans ids out
				if (this.talismanDefinitionList == null)
				{
					// A null list is written as a zero count, which Load turns into an empty list
					// rather than null.
					bw.Write((int)0);
				}
				else
				{
					bw.Write((int)this.talismanDefinitionList.Count);
					for (int i = 0; i < this.talismanDefinitionList.Count; ++i)
					{
						bw.Write((int)this.talismanDefinitionList[i].id);
					}
				}
				
				// Zero stands for no archetype; Load skips the lookup for it and leaves
				// aiArchetype null.
				bw.Write(this.aiArchetype != null ? this.aiArchetype.id : 0);
			}
			
			/// <summary>
			/// Rebuilds the definition from the data manager's base character plus the stored level
			/// and ability levels, so the same tunable ids must exist as when the data was saved.
			/// An id that resolves to no object, or to another type, gives null through the as
			/// casts.
			/// </summary>
			public virtual void Load(SimDataManager dataManager, BinaryReader br)
			{
				int characterid = br.ReadInt32();
				SimCharacterDefinition baseDefinition = dataManager.GetTunableObjectOfType(SimDataTypes.Characters, characterid) as SimCharacterDefinition;
				
				int level = br.ReadInt32();
				int[] abilityLevels = new int[(int)SimAbilityIndex.ABILITY_MAX];
				
				for (int i = 0; i < (int)SimAbilityIndex.ABILITY_MAX; ++i)
				{
					abilityLevels[i] = br.ReadInt32();
				}
				
				
				this.characterDefinition = new SimCharacterDefinition(baseDefinition, level, abilityLevels);
				
				this.attackOrder = br.ReadByte();
				this.locatorPosition = br.ReadByte();
				this.battleLineDefId = br.ReadInt32();
				this.isBoss = br.ReadBoolean();
				this.hasImmunity = br.ReadBoolean();
				
				int talismanCount = br.ReadInt32();
				this.talismanDefinitionList = new List<SimTalismanDefinition>(talismanCount);
				// The pre-decrement runs the body exactly talismanCount times: a count of 3 reads
				// at 2, 1 and 0, and a count of 0 reads nothing.
				while (--talismanCount >= 0)
				{
					int tid = br.ReadInt32();
					this.talismanDefinitionList.Add(dataManager.GetTunableObjectOfType(SimDataTypes.Talisman, tid) as SimTalismanDefinition);
				}
				
				int aiid = br.ReadInt32();
				if (aiid != 0)
				{
					this.aiArchetype = dataManager.GetTunableObjectOfType(SimDataTypes.AIArchetype, aiid) as SimAIArchitypeDefinition;
				}
			}
		}
		
		public partial class EddieBattleCharacterDef : BattleCharacterDef
		{
			public EddieBattleCharacterDef() {}
			
			public EddieBattleCharacterDef(SimTimePeriods tp, SimCharacterDefinition cd, List<SimTalismanDefinition> tdlist, SimAIArchitypeDefinition aiArchetype = null,
				SimBattleLineDefinition battleLineDefinition = null, long[] costumePartIds = null) 
				: base(cd, tdlist, aiArchetype, battleLineDefinition, costumePartIds)
			{
				this.timePeriod = tp;
			}
			
			/// <summary>
			/// Appends the time period as one byte after all base fields, and Load reads it at that
			/// same position, so each eddie record is one byte longer than a plain one.
			/// </summary>
			public override void Save(BinaryWriter bw)
			{
				base.Save(bw);
				bw.Write((byte)this.timePeriod);
			}
			
			public override void Load(SimDataManager dataManager, BinaryReader br)
			{
				base.Load(dataManager, br);
				this.timePeriod = (SimTimePeriods)br.ReadByte();
			}
			
			public static void SaveQuestSystemData() {}
		}
		
		public partial class BattleFormationDef
		{
			public List<EddieBattleCharacterDef> eddieDefList = new List<EddieBattleCharacterDef>();
			public List<BattleCharacterDef> characterDefList = new List<BattleCharacterDef>();
			
			/// <summary>
			/// PRIMARY_TIME_PEROID is shared by all formations; ResetStaticVariables restores the
			/// same Present value that the static constructor sets.
			/// </summary>
			static BattleFormationDef()
			{
				PRIMARY_TIME_PEROID = SimTimePeriods.Present;
			}
			
			public BattleFormationDef()
			{
			}
			
			public static void ResetStaticVariables()
			{
				PRIMARY_TIME_PEROID = SimTimePeriods.Present;
			}
			
			public void Save(BinaryWriter bw)
			{
				bw.Write(this.eddieDefList.Count);
				for (int i = 0; i < this.eddieDefList.Count; ++i)
				{
					this.eddieDefList[i].Save(bw);
				}
				
				bw.Write(this.characterDefList.Count);
				for (int i = 0; i < this.characterDefList.Count; ++i)
				{
					this.characterDefList[i].Save(bw);
				}
			}
			
			/// <summary>
			/// Eddie defs come first with their count, then plain character defs with theirs, in
			/// the order Save writes them. The first group is built as EddieBattleCharacterDef so
			/// that the extra time-period byte is consumed.
			/// </summary>
			public void Load(SimDataManager dataManager, BinaryReader br)
			{
				int eddieCount = br.ReadInt32();
				this.eddieDefList = new List<EddieBattleCharacterDef>(eddieCount);
				while(--eddieCount >= 0)
				{
					EddieBattleCharacterDef eddieDef = new EddieBattleCharacterDef();
					eddieDef.Load(dataManager, br);
					this.eddieDefList.Add(eddieDef);
				}
				
				int characterCount = br.ReadInt32();
				this.characterDefList = new List<BattleCharacterDef>(characterCount);
				while(--characterCount >= 0)
				{
					BattleCharacterDef cd = new BattleCharacterDef();
					cd.Load(dataManager, br);
					this.characterDefList.Add(cd);
				}
			}
		}
		
		public partial class PlayerChallengerDef
		{
			// Always need to write out kill loot version number at least to this 
			private const int BufferSize = 256;
			
			public int playerLevel = 1;
			public List<BattleFormationDef> battleFormationList = new List<BattleFormationDef>();
			
			private int _killLootVersion = 1;
			/// <summary>
			/// Values below 1 are stored as 1, so 0 and -5 both become 1.
			/// </summary>
			public int KillLootVersion 
			{ 
				get
				{
					return _killLootVersion;
				} 
				
				set 
				{ 
					if (value >= 1)
					{
						_killLootVersion = value;
					}
					else
					{
						_killLootVersion = 1;
					}
				}
			}
			
			public PlayerChallengerDef() {}
			
			/// <summary>
			/// Reads the level, three one-byte enums and the kill loot version, skips the reserved
			/// block, then reads the formation count and each formation, matching the order Save
			/// writes.
			/// </summary>
			public PlayerChallengerDef(BinaryReader reader, SimDataManager manager)
			{
				playerLevel = 1;
				battleFormationList = new List<BattleFormationDef>();
				_killLootVersion = 1;
				
				playerLevel = reader.ReadInt32();
				faction = (FactionType)reader.ReadByte();
				controlType = (ControlType)reader.ReadByte();
				modTarget = (SimModifierTarget)reader.ReadByte();
				
				KillLootVersion = reader.ReadByte();
				
				if (KillLootVersion == 0)
				{
					KillLootVersion = 1;
				}
				
				// The reserved block is read and discarded, but all 256 bytes must be present in
				// the stream.
				reader.ReadBytes(BufferSize);
				
				int numFormations = reader.ReadInt32();
				battleFormationList = new List<BattleFormationDef>(numFormations);
				
				for (int i = 0; i < numFormations; ++i)
				{
					BattleFormationDef battleFormation = new BattleFormationDef();
					battleFormation.Load(manager, reader);
					battleFormationList.Add(battleFormation);
				}
			}
			
			/// <summary>
			/// True when the index is below the formation count. GetBattleFormationDef throws
			/// ArgumentOutOfRangeException for an index past the end.
			/// </summary>
			public bool HasFormationForBattle(int battle)
			{
				return (battle < this.battleFormationList.Count);
			}
			
			public BattleFormationDef GetBattleFormationDef(int battle)
			{
				return this.battleFormationList[battle];
			}
			
			public void Save(BinaryWriter writer)
			{
				writer.Write(playerLevel);
				writer.Write((byte)faction);
				writer.Write((byte)controlType);
				writer.Write((byte)modTarget);
				// Written as a signed byte and read back with ReadByte, so versions 1 to 255
				// round-trip: 200 is stored as -56 and read as 200. Larger versions lose their
				// high bits.
				writer.Write((sbyte)KillLootVersion);
				
				// Zero-filled, so the reserved block always has its fixed 256-byte size.
				var bufferData = new byte[BufferSize];
				writer.Write(bufferData);
				
				writer.Write(this.battleFormationList.Count);
				for (int i = 0; i < this.battleFormationList.Count; ++i)
				{
					this.battleFormationList[i].Save(writer);
				}
			}
		}
		
		public int questId;
		public List<PlayerChallengerDef> challengerList = new List<PlayerChallengerDef>();
		/// <summary>
		/// Starts as an empty modifier set; the reading constructor replaces it with one read from
		/// the stream.
		/// </summary>
		public SimModifierHelper activeMods = new SimModifierHelper(new SimModifierDefinition[] {});
		
		public SimScenarioData() : this(FactionType.Team1, FactionType.Team2) {}
		public SimScenarioData(FactionType playerFaction, FactionType opponentFaction)
		{
			this.playerFactionType    = playerFaction;
			this.opponentFactionType  = opponentFaction;
		}
		
		/// <summary>
		/// Reads the quest id, both faction bytes, the modifiers and then each challenger in list
		/// order, matching Save.
		/// </summary>
		public SimScenarioData(BinaryReader reader, SimDataManager manager)
		{
			this.questId = reader.ReadInt32();
			this.playerFactionType = (FactionType)reader.ReadByte();
			this.opponentFactionType = (FactionType)reader.ReadByte();
			this.activeMods = new SimModifierHelper(manager, reader);
			
			int numPlayers = reader.ReadInt32();
			
			this.challengerList = new List<PlayerChallengerDef>();
			
			for (int i = 0; i < numPlayers; ++i)
			{
				PlayerChallengerDef challengerDef = new PlayerChallengerDef(reader, manager);
				this.challengerList.Add(challengerDef);
			}
		}
			
		public void Save(BinaryWriter writer)
		{
			writer.Write(this.questId);
			writer.Write((byte)this.playerFactionType);
			writer.Write((byte)this.opponentFactionType);
			this.activeMods.Save(writer);
			writer.Write(this.challengerList.Count);
			foreach (PlayerChallengerDef definition in this.challengerList)
			{
				definition.Save(writer);
			}
		}
		
		public PlayerChallengerDef GetPlayerChallengerDef(int index)
		{
			return this.challengerList[index];
		}
	}
}
