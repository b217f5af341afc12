public partial class SetVisibleByTimePeriod
{
  // The time periods as the arena's time-shift visuals name them.
  public enum TimePeriod
  {
    Past,
    Present,
    Future,
  }
}
