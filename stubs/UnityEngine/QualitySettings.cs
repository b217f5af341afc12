// Stand-in for Unity's UnityEngine.QualitySettings: Unity's default quality levels, the top one current.
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static int level = 5;

		public static string[] names
		{
			get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}

		public static int GetQualityLevel()
		{
			return level;
		}

		public static int masterTextureLimit { get; set; }

		public static int antiAliasing { get; set; }
	}
}
