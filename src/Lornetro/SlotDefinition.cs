/*
 * Marks a scene position where an agent or summon can stand. SlotsContainer uses id as the map
 * key, uses faction and slot type to filter which agents may take the slot, and records the
 * visible agent placed there in activeAgent.
 */
using UnityEngine;

namespace Lornetro
{
    public class SlotDefinition : MonoBehaviour
    {
        /// <summary>
        /// The values are not contiguous: 7 and 10 are skipped.
        /// </summary>
        public enum Location
        {
            Forward = 0,
            Left = 1,
            Right = 2,
            FarRight = 3,
            SummonSlot01 = 4,
            SummonSlot02 = 5,
            MultiSlot01 = 6,
            MultiSlot03 = 8,
            LeftCorner = 9,
            Slot01 = 11,
            Slot02 = 12,
            Slot03 = 13,
            Slot04 = 14,
            Slot05 = 15,
        }

        public int id;

        public FactionType factionType = FactionType.Team1;

        public SlotTypes slotType = SlotTypes.Any;

        public VisualObject activeAgent;
    }
}
