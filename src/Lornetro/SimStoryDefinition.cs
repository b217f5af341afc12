/*
 * Describes a story quest and exposes it through the same quest definition interface as regular
 * quests, but with no objectives, costs or loot: those members report empty strings or 0, and the
 * timing and lock members report -1. Its dialogue is parsed from the storyScenario JSON text on
 * first access and cached, and Resources hands out that same array.
 */
using ILornetroQuestDef = blackcomb.common.services.quest.IBlackcombQuestDef;
using common.x.tinyjson;
using TalviNia;
using System;

namespace Lornetro
{
	[Serializable]
	public class SimStoryDefinition : SimEventBaseDefinition, ILornetroQuestDef
	{
		/// <summary>
		/// JSON text of the dialogue, run through escape substitution before parsing.
		/// </summary>
		public string storyScenario;
		public int lootValue;
		/// <summary>
		/// Parsed dialogue cache; null until Dialogue is first read.
		/// </summary>
		private SimDialogueDefinition[] dialogue;

		public SimStoryDefinition()
			: base(SimDataTypes.StoryQuest)
		{ }

		#region ILornetroQuestDef interface

		int ILornetroQuestDef.Id
		{
			get
			{
				return id;
			}
		}

		string ILornetroQuestDef.QuestName
		{
			get
			{
				return name;
			}
		}

		int ILornetroQuestDef.Version
		{
			get
			{
				return 1;
			}
		}

		string ILornetroQuestDef.Objective1Type
		{
			get
			{
				// Story quests have no star objectives, so all three objectives report empty types
				// and comparison strings and zero amounts and rewards.
				return string.Empty;
			}
		}
		int ILornetroQuestDef.Objective1Amount
		{
			get
			{
				return 0;
			}
		}
		string ILornetroQuestDef.Objective1LootTable
		{
			get
			{
				return string.Empty;
			}
		}
		int ILornetroQuestDef.Objective1RewardValue
		{
			get
			{
				return 0;
			}
		}
		string ILornetroQuestDef.Objective1ComparisonFunction
		{
			get
			{
				return string.Empty;
			}
		}

		string ILornetroQuestDef.Objective2Type
		{
			get
			{
				return string.Empty;
			}
		}
		int ILornetroQuestDef.Objective2Amount
		{
			get
			{
				return 0;
			}
		}
		string ILornetroQuestDef.Objective2LootTable
		{
			get
			{
				return string.Empty;
			}
		}
		int ILornetroQuestDef.Objective2RewardValue
		{
			get
			{
				return 0;
			}
		}
		string ILornetroQuestDef.Objective2ComparisonFunction
		{
			get
			{
				return string.Empty;
			}
		}

		string ILornetroQuestDef.Objective3Type
		{
			get
			{
				return string.Empty;
			}
		}
		int ILornetroQuestDef.Objective3Amount
		{
			get
			{
				return 0;
			}
		}
		string ILornetroQuestDef.Objective3LootTable
		{
			get
			{
				return string.Empty;
			}
		}
		int ILornetroQuestDef.Objective3RewardValue
		{
			get
			{
				return 0;
			}
		}
		string ILornetroQuestDef.Objective3ComparisonFunction
		{
			get
			{
				return string.Empty;
			}
		}

		string ILornetroQuestDef.UnlockRequirements
		{
			get
			{
				// Unlock requirements, costs and the completed loot table are likewise empty, with
				// a completed reward of 0.
				return string.Empty;
			}
		}
		string ILornetroQuestDef.StartCosts
		{
			get
			{
				return string.Empty;
			}
		}
		string ILornetroQuestDef.ReplayCosts
		{
			get
			{
				return string.Empty;
			}
		}
		string ILornetroQuestDef.UnlockCosts
		{
			get
			{
				return string.Empty;
			}
		}
		string ILornetroQuestDef.CompletedLootTable
		{
			get
			{
				return string.Empty;
			}
		}
		int ILornetroQuestDef.CompletedRewardValue
		{
			get
			{
				return 0;
			}
		}
		bool ILornetroQuestDef.IsIncremental
		{
			get 
			{
				return false;
			}
		}
        /// <summary>
        /// Encounters
        /// </summary>
        int ILornetroQuestDef.EventType 
        {
			get 
			{
				// Every story quest reports the Encounter quest type rather than a stored value.
				return (int)BlackSimQuest.Type.Encounter;
			}
		}
        string ILornetroQuestDef.KeyRecipe 
        {
			get 
			{
				return string.Empty; 
			}
		}
        int ILornetroQuestDef.SuccessToLock 
        {
			get 
			{
				// -1 is returned here and for Duration, CooldownTime and UnlockOffset, in place of
				// the values regular quests compute.
				return -1;
			}
		}
        long ILornetroQuestDef.Duration 
        {
			get 
			{
				return -1;
			}
		}

		long ILornetroQuestDef.CooldownTime
		{
			get 
			{
				return -1;
			}
		}

		int ILornetroQuestDef.UnlockOffset
		{
			get 
			{
				return -1;
			}
		}
		#endregion

		/// <summary>
		/// What the story's cut scene is made of: its dialogue.
		/// </summary>
		public SimDialogueDefinition[] Resources
		{
			get
			{
				// Reads through Dialogue, so this also triggers the parse on first use.
				return Dialogue;
			}
		}

        /// <summary>
        /// This looks very wrong that we are caching the result.
        /// The original java side code actually did this same exact 
        /// caching when you called `getDialogueData` so I thought it was OK...
        /// </summary>
		public SimDialogueDefinition[] Dialogue
		{
			get 
			{
				// Parsing runs only while the cache is null; once set, later changes to
				// storyScenario are not picked up.
				if(dialogue == null)
				{
					// Escape characters are substituted before the JSON is loaded and converted
					// into the dialogue array.
					var scenario = ConvertEscapeChars.Substitute(storyScenario);
					var variant = JSON.Load(scenario);
					JSON.MakeInto<SimDialogueDefinition[]>(variant, out dialogue);
				}
				return dialogue;
			}
		}
    }
}
