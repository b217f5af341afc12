/*
 * Tunable data for one difficulty of a world, tied to its world by worldId. Its locations are
 * found by worldDifficultyId, and its events by scanning location events whose Difficulty matches.
 * Each collection is rebuilt on every access from the data manager. Next-event navigation and the
 * played check run on those lists. Dialogue and drop info are resolved from stored strings in the
 * same way as for worlds.
 */
using System.Collections.Generic;
using blackcomb.common;
using common.x.tinyjson;
using TalviNia;

namespace Lornetro
{
    [System.Serializable]
    public class SimWorldDifficultyDefinition : SimUnlockableType
	{
		public int worldId;
		public string worldModifiers;
		public string difficulty;
		public string encodedDialogueScript;
		public string dropInfo;

		public SimWorldDifficultyDefinition() : base( SimDataTypes.WorldDifficulty )
		{
		}
		/// <summary>
		/// Decodes and parses the escaped JSON on each access. It returns null for a null or empty
		/// script.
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
        /// Selects locations by worldDifficultyId, not worldId, so only locations tied to this
        /// difficulty are returned.
        /// </summary>
        [Exclude]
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
						if (location.worldDifficultyId == id)
						{
							locations.Add(location);
						}
					}
				}
				return locations;
			}
		}

		/// <summary>
		/// Collects the Quest of every location event whose Difficulty has this id. The order
		/// follows the data manager's enumeration, not location order.
		/// </summary>
		public List<SimTunableObject> Events
		{
			get
			{
				List<SimTunableObject> events = new List<SimTunableObject>();
				IEnumerator<KeyValuePair<int, SimTunableObject>> iter = DataManager.GetAllTunableObjectsOfType(SimDataTypes.LocationEvent).GetEnumerator();
				while (iter.MoveNext())
				{
					SimLocationEventDefinition simLocationEvent = iter.Current.Value as SimLocationEventDefinition;
					if (simLocationEvent != null)
					{
						if (simLocationEvent.Difficulty.id == id)
						{
							events.Add ( simLocationEvent.Quest );
						}
					}
				}
				return events;
			}
		}

		/// <summary>
		/// Entries that are not SimEventBaseDefinition, including null quests, are skipped without
		/// affecting the search. It returns null when currentEvent is last or absent.
		/// </summary>
		public SimEventBaseDefinition NextEvent( SimEventBaseDefinition currentEvent )
		{
			bool returnNextEvent = false;

			foreach ( SimTunableObject evt in this.Events )
			{
				SimEventBaseDefinition iterEvent = evt as SimEventBaseDefinition;
				if ( iterEvent != null )
				{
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

        /// <summary>
        /// True as soon as any location of this difficulty has been played. It returns false when
        /// there are none.
        /// </summary>
        public override bool HasBeenPlayed(IBlackcombQuest ibq)
        {
			List<SimLocationDefinition> locations = Locations;
            for (int i = 0; i < locations.Count; ++i)
			{
				if(locations[i].HasBeenPlayed(ibq))
				{
					return true;
				}
			}

			return false;
		}
	}
}
