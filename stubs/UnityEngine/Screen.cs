// Stand-in for Unity's UnityEngine.Screen: a fixed screen size (settable).
namespace UnityEngine
{
	public class Screen
	{
		public static int width { get; set; } = 1280;

		public static int height { get; set; } = 720;

		public static int sleepTimeout { get; set; }
	}
}
