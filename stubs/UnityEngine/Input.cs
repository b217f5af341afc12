// Stand-in for Unity's UnityEngine.Input: there is no keyboard, mouse, touch screen or motion sensor here: no touch, no
// tilt, and a key is down only for the frame after the host presses it (PressKey: the device's back key).
namespace UnityEngine
{
	public class Input
	{
		static KeyCode pressed;
		static int pressedFrame = -1;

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
