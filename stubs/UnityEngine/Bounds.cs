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

		public Vector3 size
		{
			get { return boxExtents * 2f; }
			set { boxExtents = value * 0.5f; }
		}

		public Vector3 min
		{
			get { return boxCenter - boxExtents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return boxCenter + boxExtents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			boxExtents = (max - min) * 0.5f;
			boxCenter = min + boxExtents;
		}

		public void Expand(float amount)
		{
			boxExtents += new Vector3(amount, amount, amount) * 0.5f;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.y >= lo.y && point.z >= lo.z && point.x <= hi.x && point.y <= hi.y && point.z <= hi.z;
		}

		public override string ToString()
		{
			return "Center: " + boxCenter + ", Extents: " + boxExtents;
		}
	}
}
