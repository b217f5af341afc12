using System;

// What a talisman info panel's buttons do and may do for the talisman shown:
// the actions its buttons call (in the order of the panel's buttons), whether
// it can be swapped into the selected slot, and the state of that slot.
public class TalismanStateData
{
    public Action<PlayerTalismanViewModel>[] buttonActions = new Action<PlayerTalismanViewModel>[0];
    public bool isSwappable;
    public TalismanSlot.State slotState;
}
