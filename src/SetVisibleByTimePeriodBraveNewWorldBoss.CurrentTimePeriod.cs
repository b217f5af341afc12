/*
 * Adds a private field holding the current SimTimePeriods value.
 */
using Lornetro;

public partial class SetVisibleByTimePeriodBraveNewWorldBoss {
  private SimTimePeriods currentTimePeriod;
}
