// Stand-in for Unity's UnityEngine: Rect (x, y, width, height).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float x0;
		float y0;
		float spanX;
		float spanY;

		public Rect(float x, float y, float width, float height)
		{
			x0 = x;
			y0 = y;
			spanX = width;
			spanY = height;
		}

		public void Set(float x, float y, float width, float height)
		{
			x0 = x;
			y0 = y;
			spanX = width;
			spanY = height;
		}

		public float x { get { return x0; } set { x0 = value; } }
		public float y { get { return y0; } set { y0 = value; } }
		public float width { get { return spanX; } set { spanX = value; } }
		public float height { get { return spanY; } set { spanY = value; } }

		public Vector2 center
		{
			get { return new Vector2(x0 + spanX / 2f, y0 + spanY / 2f); }
		}

		/// <summary>
		/// xMin, xMax, yMin and yMax are the smaller and larger edge here, so a negative width or
		/// height still puts min below max and Contains still works. Unity returns x and x + width
		/// as stored, so there a negative size makes every Contains(Vector2) false.
		/// </summary>
		public float xMin
		{
			get { return Math.Min(x0, x0 + spanX); }
		}

		public float yMin
		{
			get { return Math.Min(y0, y0 + spanY); }
		}

		public float xMax
		{
			get { return Math.Max(x0, x0 + spanX); }
		}

		public float yMax
		{
			get { return Math.Max(y0, y0 + spanY); }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains(new Vector2(point.x, point.y));
		}

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect other)
		{
			return x0.Equals(other.x0) && y0.Equals(other.y0) && spanX.Equals(other.spanX) && spanY.Equals(other.spanY);
		}

		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return HashCode.Combine(x0, y0, spanX, spanY); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
		}
	}
}
