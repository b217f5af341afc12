// Stand-in for Unity's UnityEngine.Rigidbody: holds the values set on it; no physics runs.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public bool isKinematic { get; set; }

		public bool useGravity { get; set; } = true;

		public float mass { get; set; } = 1f;
	}
}
