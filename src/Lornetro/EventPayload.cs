/*
 * Holds an integer event id, which stays zero until set.
 */
namespace Lornetro
{
	public class EventPayload
	{
		public int id;

		public EventPayload()
		{
		}
	}
}
