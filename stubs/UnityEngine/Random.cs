// Stand-in for Unity's UnityEngine.Random: a seeded random source.
namespace UnityEngine
{
	/// <summary>
	/// value and float Range never reach their maximum here, while Unity's include it.
	/// </summary>
	public class Random
	{
		static System.Random source = new System.Random();

		public static float value
		{
			get { return (float)source.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			return min + (float)source.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return source.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}
	}
}
