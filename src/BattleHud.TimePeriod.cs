using Lornetro;

public partial class BattleHud {
    // The time period the action buttons were last filled for.
    private SimTimePeriods timePeriod;
}
