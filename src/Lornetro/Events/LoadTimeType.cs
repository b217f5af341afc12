/*
 * Kinds of load a LoadTimeEvent reports: game, loading screen, location map.
 */
namespace Lornetro.Events
{
	public enum LoadTimeType
	{
		GameLoad,
		Loading,
		LocationMapLoad,
	}
}
