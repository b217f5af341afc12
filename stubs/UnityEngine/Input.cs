// Stand-in for Unity's UnityEngine.Input: there is no keyboard, mouse, touch screen or motion sensor here: no key is down, no touch, no tilt.
namespace UnityEngine
{
	public class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}
	}
}
