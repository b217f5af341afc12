/*
 * Tunable data for a world. The world owns locations and difficulty entries through their worldId
 * fields, which are found by scanning the data manager on each property access. Events flattens
 * the events of all locations in location order, and quest lookup, unlock state and next-event
 * navigation build on it. A nestedSpaceMapId other than -1 redirects quest and unlock queries to
 * the first world of that nested space map. Completion queries look only at unlocked locations.
 */
using blackcomb.common;
using blackcomb.common.services.quest;
using common.x.tinyjson;
using TalviNia;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lornetro
{
    [System.Serializable]
	public class SimWorldDefinition : SimTunableObject
	{
		public int		spaceMapId;
		public int		defaultPosition;
		public int		nestedSpaceMapId;
		public string	modelAsset;
		public string	mapAsset;
		public string	lockedDescription;
		public string	descriptionLocId;
		public string	worldMusic;
		public string	backgroundMusicLabel;
		public string	backgroundMusicLabel2;
		public string	encodedDialogueScript;
		public string	eventType;
		public string	className;
		public string	className1;
		public int		isComingSoon;
		public string	comingSoonPopupTitleLoc;
		public string	comingSoonPopupLoc;
		public int?		difficulty;
		public string	dropInfo;

		public SimWorldDefinition() : base( SimDataTypes.World )
		{
		}

		/// <summary>
		/// Decodes escape sequences in the stored script, parses it as JSON and converts it to
		/// dialogue entries. It returns null when encodedDialogueScript is null or empty. The
		/// script is parsed again on every access.
		/// </summary>
		[Exclude]
		public SimFrontEndDialogueDefinition[] Dialogue
		{
			get
			{
				SimFrontEndDialogueDefinition[] result = null;

				if ( !string.IsNullOrEmpty( encodedDialogueScript ) )
				{
					string decodedDialogueScript = ConvertEscapeChars.Substitute( encodedDialogueScript );

					var variantScript = JSON.Load( decodedDialogueScript );
					JSON.MakeInto( variantScript, out result );
				}

				return result;
			}
		}

        /// <summary>
        /// Returns null when dropInfo has no entry in the index.
        /// </summary>
        [Exclude]
        public SimDropInfoDefinition DropInfo
        {
            get
            {
                SimDropInfoDefinition result = null;

                DataManager.DropInfoIndex.TryGetValue(dropInfo, out result);

                return result;
            }
        }

        /// <summary>
        /// Builds a new list on every access by scanning every WorldDifficulty object for a worldId
        /// equal to this id.
        /// </summary>
        public List<SimWorldDifficultyDefinition> Difficulties
        {
            get
            {
                List <SimWorldDifficultyDefinition> difficulties = new List<SimWorldDifficultyDefinition>();
                var iter = DataManager.GetAllTunableObjectsOfType( SimDataTypes.WorldDifficulty ).GetEnumerator();
                while ( iter.MoveNext() )
                {
					SimWorldDifficultyDefinition worldDifficulty = iter.Current.Value as SimWorldDifficultyDefinition;
                    if ( worldDifficulty != null )
                    {
                        if (worldDifficulty.worldId == id)
                        {
                            difficulties.Add(worldDifficulty);
                        }
                    }
                }
                return difficulties;
            }
        }

		/// <summary>
		/// Builds a new list on every access by scanning every Location object. Loops that read
		/// Locations repeatedly rescan each time.
		/// </summary>
		public List<SimLocationDefinition> Locations
		{
			get
			{
				List<SimLocationDefinition> locations = new List<SimLocationDefinition>();
				var iter = DataManager.GetAllTunableObjectsOfType( SimDataTypes.Location ).GetEnumerator();
				while ( iter.MoveNext() )
				{
					SimLocationDefinition location = iter.Current.Value as SimLocationDefinition;
					if ( location != null )
					{
						if (location.worldId == id)
						{
							locations.Add(location);
						}
					}
				}
				return locations;
			}
		}

        /// <summary>
        /// Returns the first element that is a SimQuestDefinition, or null when there is none, such
        /// as for an empty list.
        /// </summary>
        public SimQuestDefinition GetFirstQuest( List<SimTunableObject> list )
        {
			foreach (SimTunableObject item in list)
			{
				if ( item is SimQuestDefinition )
				{
					return item as SimQuestDefinition;
				}
			}

            return null;
        }

		/// <summary>
		/// Recurses through nested space maps until it reaches a world with nestedSpaceMapId of -1.
		/// There it searches the flattened events of the world's locations.
		/// </summary>
		public SimQuestDefinition GetFirstQuest()
		{
			if ( nestedSpaceMapId != -1 )
			{
				SimSpaceMapDefinition nestedSpaceMap = (SimSpaceMapDefinition) DataManager.GetTunableObjectOfType( SimDataTypes.SpaceMap, nestedSpaceMapId );
				SimWorldDefinition nestedWorld = nestedSpaceMap.Worlds.FirstOrDefault();
				return nestedWorld.GetFirstQuest();
			}
			else
			{
				return GetFirstQuest( Events );
			}
		}

		/// <summary>
		/// A world without any quest reports Regular.
		/// </summary>
		public BlackcombQuestType QuestType
		{
			get
			{
				SimQuestDefinition questDefinition = GetFirstQuest();
				if ( questDefinition != null )
				{
					return BlackcombQuestValidator.GetQuestType( questDefinition );
				}
				return BlackcombQuestType.Regular;
			}
		}

		/// <summary>
		/// Nested worlds answer with the unlock state of the first world in their nested space map.
		/// Otherwise one unlocked location is enough. Locations whose first event is a redirect
		/// quest or secret location are skipped, and so do not unlock the world. Locations whose
		/// first event is not a quest are still checked. With no locations, it returns false.
		/// </summary>
		public bool IsUnlocked(IBlackcombQuest ibq)
		{
			if ( nestedSpaceMapId != -1 )
			{
				SimSpaceMapDefinition nestedSpaceMap = (SimSpaceMapDefinition)DataManager.GetTunableObjectOfType( SimDataTypes.SpaceMap, nestedSpaceMapId );
				SimWorldDefinition nestedWorld = nestedSpaceMap.Worlds.FirstOrDefault();
				return nestedWorld.IsUnlocked( ibq );
			}
			else
			{
				foreach (SimLocationDefinition location in Locations)
				{
					// ignore quests that are part of quest lines or secret locations
					SimQuestDefinition locationQuest = location.Events.FirstOrDefault() as SimQuestDefinition;
					if ( locationQuest != null )
					{
						if ( BlackcombQuestValidator.IsRedirectQuest( locationQuest ) || BlackcombQuestValidator.IsSecretLocation( locationQuest ) )
						{
							continue;
						}
					}
					// if any location is unlocked, this world is unlocked
					if ( location.IsUnlocked( ibq ) )
					{
						return true;
					}
				}

				return false;
			}
		}
        /// <summary>
        /// False when the world has no locations. Otherwise only unlocked locations count, so a
        /// world with locations but none unlocked reports true. Example: three locations, two
        /// unlocked and cleared, one locked, gives true.
        /// </summary>
        public bool IsCleared(IBlackcombQuest ibq)
        {
            if (Locations.Count == 0)
            {
                return false;
            }

            bool cleared = true;
            for (int i = 0; i < Locations.Count; ++i)
            {
                SimLocationDefinition location = Locations[i];
                if (location.IsUnlocked(ibq))
                {
                    cleared = cleared && location.IsCleared(ibq);
                }
            }
            return cleared;
        }

        /// <summary>
        /// Same rule as IsCleared, but asks each unlocked location for IsComplete instead.
        /// </summary>
        public bool IsComplete(IBlackcombQuest ibq)
        {
            if (Locations.Count == 0)
            {
                return false;
            }

            bool cleared = true;
            for (int i = 0; i < Locations.Count; ++i)
            {
                SimLocationDefinition location = Locations[i];
                if (location.IsUnlocked(ibq))
                {
                    cleared = cleared && location.IsComplete(ibq);
                }
            }
            return cleared;
        }

		/// <summary>
		/// Order follows Locations, then each location's own event order. NextEvent relies on this
		/// order.
		/// </summary>
		public List<SimTunableObject> Events
		{
			get
			{
				List<SimTunableObject> events = new List<SimTunableObject>();

				foreach ( SimLocationDefinition location in Locations )
				{
					foreach ( SimTunableObject evt in location.Events )
					{
						events.Add( evt );
					}
				}

				return events;
			}
		}

		/// <summary>
		/// Returns the event that follows currentEvent in the flattened order, crossing into the
		/// next location when needed. It returns null when currentEvent is the last event or is not
		/// found. The direct cast throws InvalidCastException for any event that is not a
		/// SimEventBaseDefinition.
		/// </summary>
		public SimEventBaseDefinition NextEvent( SimEventBaseDefinition currentEvent )
		{
			bool returnNextEvent = false;

			foreach ( SimLocationDefinition location in Locations )
			{
				foreach ( SimTunableObject evt in location.Events )
				{
					SimEventBaseDefinition iterEvent = (SimEventBaseDefinition)evt;
					if (returnNextEvent)
					{
						return iterEvent;
					}
					if ( iterEvent == currentEvent )
					{
						returnNextEvent = true;
					}
				}
			}

			return null;
		}
	}
}
