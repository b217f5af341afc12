/*
 * Tags a load-time event with its kind of load; readonly after construction.
 */
namespace Lornetro.Events
{
	public partial class LoadTimeEvent
	{
		public readonly LoadTimeType type;
	}
}
