/*
 * Battle tuning and its related records, which are looked up through DataManager on every property
 * read rather than stored. A battle collects its dialogue sequences by scanning every
 * BattleDialogueSequence object for its own id and a trigger group. It gets its battle lines from
 * BattleLineIndex and turns those lines into enemy character definitions. Each dialogue sequence
 * decodes its JSON-encoded dialogue lines when read, and each battle line resolves its character
 * and expands its talisman battle set into levelled talisman definitions.
 */
using common.x.tinyjson;
using common.x.tinyjson.types;
using TalviNia;
using System;
using System.Collections.Generic;

namespace Lornetro
{
	[Serializable]
	public class SimBattleDefinition : SimTunableObject
	{
		
		[Exclude]
		public List<SimBattleDialogueSequenceDefinition> StartDialogueSequences
		{
			get
			{
				// Start, mid and end groupings are fixed here; a triggerType outside all three,
				// such as None, is returned by none of these properties.
				return GetTriggerSequences ("BattleStart", "Tutorial");
			}
		}
		
		[Exclude]
		public List<SimBattleDialogueSequenceDefinition> MidDialogueSequences
		{
			get
			{
				return GetTriggerSequences ("BossHealth", "BossTransform", "Player1Turn", "EddieHealth", "BossDeath");
			}
		}

		[Exclude]
		public List<SimBattleDialogueSequenceDefinition> EndDialogueSequences
		{
			get
			{
				return GetTriggerSequences ("BattleWin", "BattleLost");
			}
		}
		
		/// <summary>
		/// Scans every BattleDialogueSequence object and keeps those with this battle's id and a
		/// triggerType equal to any given trigger, in the order the store enumerates them. Null or
		/// empty triggers return an empty list without touching DataManager; a trigger listed twice
		/// adds each match twice.
		/// </summary>
		private List<SimBattleDialogueSequenceDefinition> GetTriggerSequences (params string[] triggers)
		{
			var sequences = new List<SimBattleDialogueSequenceDefinition>();
			if (triggers!=null && triggers.Length>0)
			{
				var dialogues = DataManager.GetAllTunableObjectsOfType(SimDataTypes.BattleDialogueSequence);
				var dialogueEnum = dialogues.GetEnumerator();
				while (dialogueEnum.MoveNext())
				{
					// Every object stored under BattleDialogueSequence must be a
					// SimBattleDialogueSequenceDefinition, since a failed as-cast gives null and
					// the battleId read would throw.
					var dialogue = dialogueEnum.Current.Value as SimBattleDialogueSequenceDefinition;
					if (dialogue.battleId==this.id)
					{
						for (int i=0; i<triggers.Length; i++)
						{
							if (dialogue.triggerType == triggers[i])
							{
								sequences.Add (dialogue);
							}
						}
					}
				}
			}
			return sequences;
		}
		
		[Exclude]
		public List<SimCharacterDefinition> Enemies
		{
			get
			{
				var allChars = DataManager.GetAllTunableObjectsOfType (SimDataTypes.Characters);
				var enemies = new List<SimCharacterDefinition> (8);
				// Adds one entry per matching line, so a character on two lines appears twice; the
				// capacity of 8 is only the starting size.
				foreach (var battleLine in BattleLines)
				{
					if (battleLine.battleId == id)
					{
						var def = allChars [battleLine.characterId] as SimCharacterDefinition;
						enemies.Add (def);
					}
				}
				return enemies;
			}
		}
		
		[Exclude]
		public List<SimBattleLineDefinition> BattleLines
		{
			get
			{
				return DataManager.BattleLineIndex.GetBattleLinesByBattleId (id);
			}
		}
		
		public SimBattleDefinition() : base (SimDataTypes.Battle) {}
	}
	
	
	[Serializable]
	public partial class SimBattleDialogueDefinition
	{
		public string locText;
		public int characterId;
		
		public override string ToString ()
		{
			return string.Format ("[SimBattleDialogueDefinition: DialogueType={0}, LocText={1}, dialogueType = {2}]", dialogueType, locText, windowPosition);
		}
		
	}
	
	[Serializable]
	public class SimBattleDialogueSequenceDefinition : SimTunableObject
	{
		public int battleId;
		public string triggerType;
		public string encodedBattleDialogue;
		public string triggerValue;
		
		[Exclude]
		public SimBattleDialogueDefinition[] Dialogue
		{
			get
			{
				// Decoded afresh on every read and not cached, so callers looping over it should
				// keep the returned array; an empty or null encodedBattleDialogue yields null.
				SimBattleDialogueDefinition[] dialogue = null;
				if (!string.IsNullOrEmpty(encodedBattleDialogue)){
					string clean = ConvertEscapeChars.Substitute ( encodedBattleDialogue );
					Variant v = JSON.Load ( clean );
					v.MakeInto ( out dialogue );
				}
				return dialogue;
			}
		}
		
		public override string ToString ()
		{
			return string.Format ("[SimBattleDialogueDefinition: Id={0}, triggerType={1}, battleId={2}]", id,triggerType,battleId);
		}
		
		public SimBattleDialogueSequenceDefinition() : base (SimDataTypes.BattleDialogueSequence) {}
	}
	
	public class SimBattleDialogueSequenceTrigger
	{
		public const string None = "None";
		
		public const string BossHealth = "BossHealth";
		public const string EddieHealth = "EddieHealth";
		
		public const string BattleLost = "BattleLost";
		public const string BattleWin = "BattleWin";
		public const string BattleStart = "BattleStart";
		public const string BossDeath = "BossDeath";
		public const string BossTransform = "BossTransform";
		public const string Tutorial = "Tutorial";
		public const string Player1Turn = "Player1Turn";
	}
	
	[Serializable]
	public class SimBattleLineDefinition : SimTunableObject
	{
		public int battleId;
		public int characterId;
		public int level;
		public int talismanSet;
		public int abilitySet;
		public int locatorPosition;
		public int aiArchetype;
		public int attackOrder;
		public bool isBoss;
		public bool hasImmunity;
		public bool isAnimatingPowerInteraction;
		
		public SimCharacterDefinition Character
		{
			get
			{
				var allChars = DataManager.GetAllTunableObjectsOfType (SimDataTypes.Characters);
				var def = allChars [characterId] as SimCharacterDefinition;
				return def;
			}
		}
		
		public SimTalismanDefinition[] Talismans
		{
			get
			{
				// A talismanSet of 0 means no set and returns an empty array without a lookup.
				if (talismanSet==0)
				{
					return new SimTalismanDefinition[0];
				}
				var talismanSetDef = DataManager.GetAllTunableObjectsOfType (SimDataTypes.TalismanBattleSet) [talismanSet] as SimTalismanBattleSetDefinition;
				
				return GetTalismanDefinitionsFromBattleLine (talismanSetDef);
			}
		}
		
		public SimBattleLineDefinition ()
		{
		}
		
		/// <summary>
		/// Checks the six slots in order and keeps only filled ones, so slot order is preserved.
		/// Example: slots (12, level 3), (0, level 5), (7, level 0) give one talisman, id 12 at
		/// level 3.
		/// </summary>
		private SimTalismanDefinition[] GetTalismanDefinitionsFromBattleLine (SimTalismanBattleSetDefinition talismanSetDef)
		{
			var talismans = new List<SimTalismanDefinition>();
			
			AddTalismanDefinition (talismanSetDef.slot1Id, talismanSetDef.slot1Level, talismans);
			AddTalismanDefinition (talismanSetDef.slot2Id, talismanSetDef.slot2Level, talismans);
			AddTalismanDefinition (talismanSetDef.slot3Id, talismanSetDef.slot3Level, talismans);
			AddTalismanDefinition (talismanSetDef.slot4Id, talismanSetDef.slot4Level, talismans);
			AddTalismanDefinition (talismanSetDef.slot5Id, talismanSetDef.slot5Level, talismans);
			AddTalismanDefinition (talismanSetDef.slot6Id, talismanSetDef.slot6Level, talismans);				
			
			return talismans.ToArray();
		}

		private void AddTalismanDefinition (int talismanId, int talismanLevel, List<SimTalismanDefinition> talismanList)
		{
			SimTalismanDefinition definition = null;
			// A slot counts only when its level is above 0 and its id is non-zero.
			if (talismanLevel>0 && talismanId!=0)
			{
				var talisman = DataManager.GetAllTunableObjectsOfType (SimDataTypes.Talisman) [talismanId] as SimTalismanDefinition;
				definition = new SimTalismanDefinition(talisman, talismanLevel);
				talismanList.Add (definition);
			}
		}
	}
}
