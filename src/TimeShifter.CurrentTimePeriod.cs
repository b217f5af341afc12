/*
 * Adds a CurrentTimePeriod property that only TimeShifter's own code can set.
 */
using Lornetro;

public partial class TimeShifter
{
    public SimTimePeriods CurrentTimePeriod { get; private set; }
}
