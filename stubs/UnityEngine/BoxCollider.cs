// Stand-in for Unity's UnityEngine.BoxCollider: a box collider holding its values.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}
}
