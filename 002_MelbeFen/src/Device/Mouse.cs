using UnityEngine;

namespace MelbeFen.Device
{
	/// <summary>
	/// Mouse state in world coordinates, sampled once a frame by update(). Per button: the press,
	/// the position of the last press, the drag since that press and its end on release.
	/// </summary>
	public static class Mouse
	{
		private const int cButtonNum = 2;

		private static Vector3		sPrePosition = Vector3.zero;
		private static bool[]		sIsPush = new bool[cButtonNum];
		private static bool[]		sIsHold = new bool[cButtonNum];
		private static bool[]		sIsEndDrag = new bool[cButtonNum];
		private static Vector3[]	sClickPos = new Vector3[cButtonNum];
		private static Vector3[]	sDragVector = new Vector3[cButtonNum];
		// Farthest distance from the press point during the hold, so a drag that passed the
		// threshold stays a drag even when the mouse comes back.
		private static float[]		sDragLength = new float[cButtonNum];

		public static Vector3 Position { get; private set; }

		public static void update()
		{
			sPrePosition = Position;
			Vector3 pos = RootSystem.Camera.ScreenToWorldPoint(Input.mousePosition);
			// The map lies on z = 0, so distances to map objects are measured in x and y only.
			pos.z = 0.0f;
			Position = pos;

			for (int b = 0; b < cButtonNum; ++b)
			{
				sIsPush[b] = Input.GetMouseButtonDown(b);
				sIsEndDrag[b] = false;
				if (sIsPush[b])
				{
					sClickPos[b] = Position;
					sDragLength[b] = 0.0f;
					sIsHold[b] = true;
				}
				if (sIsHold[b])
				{
					sDragVector[b] = Position - sClickPos[b];
					sDragLength[b] = Mathf.Max(sDragLength[b], sDragVector[b].magnitude);
					if (!Input.GetMouseButton(b))
					{
						sIsHold[b] = false;
						sIsEndDrag[b] = true;
					}
				}
			}
		}

		public static bool IsPushMouse(int button)
		{
			return sIsPush[button];
		}

		public static Vector3 GetPreClickPos(int button)
		{
			return sClickPos[button];
		}

		/// <summary>
		/// Held and moved farther than threshold from the press point since the press.
		/// </summary>
		public static bool IsDrag(int button, float threshold)
		{
			return sIsHold[button] && sDragLength[button] > threshold;
		}

		public static Vector3 GetDragStartPos(int button)
		{
			return sClickPos[button];
		}

		/// <summary>
		/// From the press point to the mouse; after the release it keeps the last value.
		/// </summary>
		public static Vector3 GetDragVector(int button)
		{
			return sDragVector[button];
		}

		/// <summary>
		/// True on the frame the button is released.
		/// </summary>
		public static bool IsEndDrag(int button)
		{
			return sIsEndDrag[button];
		}

		public static Vector3 GetMove()
		{
			return Position - sPrePosition;
		}
	}
}
