// Stand-in for Unity's UnityEngine.Input: there is no keyboard, mouse, touch screen or motion sensor here: no tilt, a key
// is down only for the frame after the host presses it (PressKey: the device's back key), and fingers touch the screen
// only during the frame after the host puts them there (Touch).
namespace UnityEngine
{
	public class Input
	{
		static KeyCode pressed;
		static int pressedFrame = -1;
		static Touch[] fingers = new Touch[0];
		static int touchedFrame = -1;

		public static bool GetKeyDown(KeyCode key)
		{
			return key == pressed && Time.frameCount == pressedFrame;
		}

		/// <summary>Presses the key: it is down during the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			pressed = key;
			pressedFrame = Time.frameCount + 1;
		}

		/// <summary>Puts the fingers on the screen: they are there during the next frame.</summary>
		public static void Touch(params Touch[] touches)
		{
			fingers = touches;
			touchedFrame = Time.frameCount + 1;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static Touch[] touches
		{
			get { return Time.frameCount == touchedFrame ? fingers : new Touch[0]; }
		}

		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}
	}
}
