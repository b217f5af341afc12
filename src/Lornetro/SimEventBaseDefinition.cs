/*
 * Base for quest-like event definitions that work out where an event sits by scanning the
 * location-event records from DataManager. Location takes the first record whose questId equals
 * this id and looks up its location. World goes from that location to its world. NextEvent returns
 * the quest of the record that comes after the matching one. Each property repeats the scan on
 * every read and stores nothing.
 */
using System;
using common.x.tinyjson;

namespace Lornetro
{
    [Serializable]
    public abstract class SimEventBaseDefinition : SimUnlockableType
    {
        // The picture of the event's panel in the quest list.
        public string questPanelSprite;

        public SimEventBaseDefinition(SimDataTypes type)
            : base(type)
        {
        }

        [Exclude]
        public SimLocationDefinition Location
        {
            get
            {
                var locationEvents = DataManager.GetAllTunableObjectsOfType(SimDataTypes.LocationEvent);
                foreach (var locationEvent in locationEvents)
                {
                    var data = locationEvent.Value as SimLocationEventDefinition;
                    // The first match in enumeration order wins, so later records naming the same
                    // quest are never reached.
                    if (data != null && data.questId == this.id)
                    {
                        var locations = DataManager.GetAllTunableObjectsOfType(SimDataTypes.Location);
                        // The as cast yields null when the stored object is not a
                        // SimLocationDefinition.
                        return locations[data.locationId] as SimLocationDefinition;
                    }
                }

                return null;
            }
        }

        [Exclude]
        public SimWorldDefinition World
        {
            get
            {
                SimWorldDefinition result = null;
                // Location is read twice here, and each read repeats the full scan; a null
                // Location leaves the result null.
                if (Location != null)
                {
                    var worlds = DataManager.GetAllTunableObjectsOfType(SimDataTypes.World);
                    result = worlds[Location.worldId] as SimWorldDefinition;
                }

                return result;
            }
        }

        [Exclude]
        public SimEventBaseDefinition NextEvent
        {
            get
            {
                // Returns the quest of the entry right after the one whose questId equals this id,
                // in enumeration order. Returns null if that entry is last or absent.
                var containsCurrentEvent = false;
                var locationEvents = DataManager.GetAllTunableObjectsOfType(SimDataTypes.LocationEvent);
                foreach (var locationEvent in locationEvents)
                {
                    var data = locationEvent.Value as SimLocationEventDefinition;
                    if (data != null)
                    {
                        // Checked before the id test so that the record after the match is
                        // returned, not the match itself. For example, with records A, B (questId
                        // == id) and C, the loop sets the flag at B and returns C.Quest. Records
                        // that are not SimLocationEventDefinition are skipped and never count as
                        // the next entry.
                        if (containsCurrentEvent)
                        {
                            return data.Quest as SimEventBaseDefinition;
                        }

                        if (data.questId == this.id)
                        {
                            containsCurrentEvent = true;
                        }
                    }
                }

                return null;
            }
        }
    }
}
