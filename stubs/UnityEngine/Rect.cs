// Stand-in for Unity's UnityEngine.Rect.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps x, y, width and height as given; only the edge properties read them differently from
	/// Unity.
	/// </summary>
	public struct Rect : IEquatable<Rect>
	{
		float xMinValue;
		float yMinValue;
		float widthValue;
		float heightValue;

		public Rect(float x, float y, float width, float height)
		{
			xMinValue = x;
			yMinValue = y;
			widthValue = width;
			heightValue = height;
		}

		public Rect(Rect source) : this(source.x, source.y, source.width, source.height)
		{
		}

		public float x { get { return xMinValue; } set { xMinValue = value; } }
		public float y { get { return yMinValue; } set { yMinValue = value; } }
		public float width { get { return widthValue; } set { widthValue = value; } }
		public float height { get { return heightValue; } set { heightValue = value; } }

		public Vector2 position
		{
			get { return new Vector2(xMinValue, yMinValue); }
			set { xMinValue = value.x; yMinValue = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(x + widthValue / 2f, y + heightValue / 2f); }
			set { xMinValue = value.x - widthValue / 2f; yMinValue = value.y - heightValue / 2f; }
		}

		public float xMin
		{
			// With a negative width this gives the lower edge (x + width), while Unity's xMin
			// returns x itself and xMax returns x + width whatever the sign.
			get { return Math.Min(xMinValue, xMinValue + widthValue); }
			set { float old = xMax; xMinValue = value; widthValue = old - xMinValue; }
		}

		public float yMin
		{
			get { return Math.Min(yMinValue, yMinValue + heightValue); }
			set { float old = yMax; yMinValue = value; heightValue = old - yMinValue; }
		}

		public float xMax
		{
			get { return Math.Max(xMinValue, xMinValue + widthValue); }
			set { widthValue = value - xMinValue; }
		}

		public float yMax
		{
			get { return Math.Max(yMinValue, yMinValue + heightValue); }
			set { heightValue = value - yMinValue; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}
}
