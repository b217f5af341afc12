// Stand-in for Unity's UnityEngine.FullScreenMovieControlMode.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		Full = 0,
		CancelOnInput = 2,
		Hidden = 3
	}
}
