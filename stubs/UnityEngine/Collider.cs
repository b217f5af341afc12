// Stand-in for Unity's UnityEngine.Collider: holds the values set on it; no physics runs.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public Bounds bounds { get; set; }
	}
}
