// Stand-in for Unity's UnityEngine.SleepTimeout: the values Screen.sleepTimeout takes besides a number of seconds.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;

		public const int SystemSetting = -2;
	}
}
