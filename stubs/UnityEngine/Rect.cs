// Stand-in for the Unity engine (the host program): rectangle (x, y is the minimum corner).
namespace UnityEngine
{
	public struct Rect
	{
		float mX, mY, mW, mH;

		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public static Rect zero { get { return new Rect(0, 0, 0, 0); } }
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mW; } set { mW = value; } }
		public float height { get { return mH; } set { mH = value; } }
		public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
		public Vector2 size { get { return new Vector2(mW, mH); } set { mW = value.x; mH = value.y; } }
		public Vector2 center { get { return new Vector2(mX + mW / 2, mY + mH / 2); } set { mX = value.x - mW / 2; mY = value.y - mH / 2; } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
		public float xMin { get { return mX; } set { float m = xMax; mX = value; mW = m - mX; } }
		public float yMin { get { return mY; } set { float m = yMax; mY = value; mH = m - mY; } }
		public float xMax { get { return mX + mW; } set { mW = value - mX; } }
		public float yMax { get { return mY + mH; } set { mH = value - mY; } }

		public bool Contains(Vector2 p)
		{
			return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		}

		public bool Contains(Vector3 p)
		{
			return Contains((Vector2)p);
		}

		public bool Contains(Vector3 p, bool allowInverse)
		{
			if (!allowInverse) return Contains(p);
			bool inX = (mW < 0 && p.x <= xMin && p.x > xMax) || (mW >= 0 && p.x >= xMin && p.x < xMax);
			bool inY = (mH < 0 && p.y <= yMin && p.y > yMax) || (mH >= 0 && p.y >= yMin && p.y < yMax);
			return inX && inY;
		}

		public bool Overlaps(Rect o)
		{
			return o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
		}

		public static bool operator ==(Rect a, Rect b) { return a.mX == b.mX && a.mY == b.mY && a.mW == b.mW && a.mH == b.mH; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object o) { return o is Rect && this == (Rect)o; }
		public override int GetHashCode() { return mX.GetHashCode() ^ (mW.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mH.GetHashCode() >> 1); }
		public override string ToString() { return "(x:" + mX.ToString("F2") + ", y:" + mY.ToString("F2") + ", width:" + mW.ToString("F2") + ", height:" + mH.ToString("F2") + ")"; }
	}
}
