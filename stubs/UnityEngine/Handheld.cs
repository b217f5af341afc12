// Stand-in for Unity's UnityEngine.Handheld: a movie "plays" as a log line; vibration is logged.
namespace UnityEngine
{
	public class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return true;
		}

		public static void Vibrate()
		{
			Debug.Log("Handheld.Vibrate");
		}
	}
}
