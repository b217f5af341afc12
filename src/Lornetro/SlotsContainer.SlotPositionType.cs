/*
 * The named positions of a container's slots: NONE first, then the placed slots, five numbered
 * slots, two summon slots and two centre slots.
 */
namespace Lornetro
{
    public partial class SlotsContainer
    {
        public enum SlotPositionType
        {
            NONE,
            ForwardSlot,
            LeftSlot,
            RightSlot,
            FarRightSlot,
            Slot01,
            Slot02,
            Slot03,
            Slot04,
            Slot05,
            SummonSlot01,
            SummonSlot02,
            CentreSlotZforward,
            CentreSlotZback,
        }
    }
}
