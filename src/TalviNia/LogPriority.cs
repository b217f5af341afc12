/*
 * Report priority levels, which ExceptionMonitor logs as the numbers 0 to 2.
 */
namespace TalviNia
{
	public enum LogPriority
	{
		low,
		mid,
		high,
	}
}
