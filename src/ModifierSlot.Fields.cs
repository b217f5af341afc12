using UnityEngine;

public partial class ModifierSlot
{
    // The slot's place in its row: the first one (0) opens its tooltip above, the others beside.
    [SerializeField]
    private int localPosition;
}
