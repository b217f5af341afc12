using System.Collections.Generic;
using Lornetro;

public partial class TargetPicker
{
    // The affinity markers of the enemy selection indicators (regular and XL), by strength.
    private Dictionary<SimAffinityStrength, ObjectSwitch> selectedEnemyAffinity;
    private Dictionary<SimAffinityStrength, ObjectSwitch> selectedXLEnemyAffinity;
}
