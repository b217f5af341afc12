// Stand-in for Unity's UnityEngine.Light: holds the values set on it; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;

		public float intensity { get; set; } = 1f;

		public float range { get; set; } = 10f;

		public LightType type { get; set; } = LightType.Point;

		public LightShadows shadows { get; set; }
	}
}
