// Stand-in for Unity's UnityEngine.Input: no device here; keys, buttons and touches a start program or test sets are read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
		static readonly List<Touch> touchList = new List<Touch>();

		/// <summary>Stand-in only: presses or releases a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && held.Add(key))
				downFrame[key] = Time.frameCount + 1;
			else if (!down && held.Remove(key))
				upFrame[key] = Time.frameCount + 1;
		}

		/// <summary>Stand-in only: the touches reported from now on.</summary>
		public static void SetTouches(params Touch[] current)
		{
			touchList.Clear();
			touchList.AddRange(current);
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int f;
			return downFrame.TryGetValue(key, out f) && f == Time.frameCount;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			int f;
			return upFrame.TryGetValue(key, out f) && f == Time.frameCount;
		}

		public static bool GetKey(string name)
		{
			return false;
		}

		public static bool GetKeyDown(string name)
		{
			return false;
		}

		public static bool GetKeyUp(string name)
		{
			return false;
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static bool GetButton(string buttonName)
		{
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			return false;
		}

		public static bool GetButtonUp(string buttonName)
		{
			return false;
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			return 0f;
		}

		public static bool anyKey
		{
			get { return held.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyValuePair<KeyCode, int> kv in downFrame)
				{
					if (kv.Value == Time.frameCount)
						return true;
				}
				return false;
			}
		}

		public static Vector3 mousePosition { get; set; }

		public static Vector2 mouseScrollDelta { get; set; }

		public static bool touchSupported
		{
			get { return true; }
		}

		public static bool multiTouchEnabled { get; set; } = true;

		public static int touchCount
		{
			get { return touchList.Count; }
		}

		public static Touch[] touches
		{
			get { return touchList.ToArray(); }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		public static Vector3 acceleration { get; set; }

		public static string inputString
		{
			get { return ""; }
		}
	}
}
