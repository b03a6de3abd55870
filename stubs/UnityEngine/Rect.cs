// Stand-in for the Unity engine (the host program): rectangle (x, y is the minimum corner).
namespace UnityEngine
{
	public struct Rect
	{
		float mX, mY, mW, mH;

		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mW; } set { mW = value; } }
		public float height { get { return mH; } set { mH = value; } }
		public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
		public Vector2 size { get { return new Vector2(mW, mH); } }
		public float xMin { get { return mX; } }
		public float yMin { get { return mY; } }
		public float xMax { get { return mX + mW; } }
		public float yMax { get { return mY + mH; } }

		public bool Contains(Vector2 p)
		{
			return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		}

		/// <summary>
		/// allowInverse is ignored: here a negative width or height always counts as inverted,
		/// whereas Unity with allowInverse false finds no point inside such a rect.
		/// </summary>
		public bool Contains(Vector3 p, bool allowInverse)
		{
			bool inX = (mW < 0 && p.x <= xMin && p.x > xMax) || (mW >= 0 && p.x >= xMin && p.x < xMax);
			bool inY = (mH < 0 && p.y <= yMin && p.y > yMax) || (mH >= 0 && p.y >= yMin && p.y < yMax);
			return inX && inY;
		}

		public override string ToString() { return "(x:" + mX.ToString("F2") + ", y:" + mY.ToString("F2") + ", width:" + mW.ToString("F2") + ", height:" + mH.ToString("F2") + ")"; }
	}
}
