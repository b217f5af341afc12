// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box.
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 boxCenter;
		Vector3 boxExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			boxCenter = center;
			boxExtents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return boxCenter; }
			set { boxCenter = value; }
		}

		public override string ToString()
		{
			return "Center: " + boxCenter + ", Extents: " + boxExtents;
		}
	}
}
