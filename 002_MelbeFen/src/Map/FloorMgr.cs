/*
 * Owns all Floor segments. It creates them with endpoint snapping, loads and saves them as
 * consecutive binary records, and answers segment and point queries against them. Queries walk the
 * list in insertion order, which decides which floor wins in snapping and in first-hit mode.
 */
using MelbeFen;
using MelbeFen.Basis;
using MelbeFen.ToolBase;
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Map
{
	public class FloorMgr
	{
		private List<Floor>		mFloorList = new List<Floor>();

		public class HitInfo
		{
			/// <summary>
			/// Signed distance of the ray end from the hit floor's line along its normal; it stays
			/// -1 until a hit writes it.
			/// </summary>
			public float		ContactAmount = -1.0f;
			public Vector3		HitPosition = Vector3.zero;
		}

		public enum RayCastMode
		{
			cFirstHit,
			cNearest,
			cFarthest,
		}

		public void initialize()
		{
			// A default horizontal floor from x = -1000 to 1000 at y = -100; loadData removes it
			// along with the rest.
			entryFloor(new Vector3(-1000, -100, 0), new Vector3(2000, 0, 0));
		}

		public void update()
		{
		}

		public void deleteFloor(Floor floor)
		{
			UnityEngine.Object.Destroy(floor.gameObject);
			mFloorList.Remove(floor);
		}

		public void allDeleteFloor()
		{
			foreach (Floor floor in mFloorList)
			{
				UnityEngine.Object.Destroy(floor.gameObject);
			}

			mFloorList.Clear();
		}

		public List<Floor> getFloorList()
		{
			return mFloorList;
		}

		/// <summary>
		/// Snaps pos to the first floor end within distance 4 (squared distance under 16), checking
		/// each floor's start before its end. For example, a point 3 units from a start gives 9
		/// &lt; 16 and becomes that start. Returns whether pos moved.
		/// </summary>
		public bool adjustPoint(ref Vector3 pos)
		{
			foreach (Floor floor in mFloorList)
			{
				Vector3 start = floor.getPosition();
				Vector3 end = floor.getPosition() + floor.getScaledVector();

				float margin = 16;
				if ((pos - start).sqrMagnitude < margin)
				{
					pos = start;
					return true;
				}
				else if ((pos - end).sqrMagnitude < margin)
				{
					pos = end;
					return true;
				}
			}
			return false;
		}

		public void entryFloor(Vector3 pos, Vector3 vec)
		{
			Vector3 end_pos = pos + vec;

			if (vec.sqrMagnitude == 0)
			{
				return;
			}
			else if (vec.sqrMagnitude < 3 * 3)
			{
				LogWindow.AddLog("MapEditor", "非常に短い床(長さ3以下)が設置されました");
				LogWindow.AddLog("MapEditor", pos);
			}

			if (adjustPoint(ref pos))
			{
				LogWindow.AddLog("MapEditor", "点が近いので補正しました");
			}

			if (adjustPoint(ref end_pos))
			{
				LogWindow.AddLog("MapEditor", "点が近いので補正しました");
			}

			// Both ends may snap to the same point, which gives a zero-length floor too.
			if (pos == end_pos)
			{
				return;
			}

			GameObject obj = new GameObject("Floor");

			obj.transform.position = pos;
			Floor floor = obj.AddComponent<Floor>();
			floor.init(end_pos - pos);

			mFloorList.Add(floor);
		}

		public void loadData(BinaryData data)
		{
			allDeleteFloor();

			// Each record is eight signed 4-byte values and one byte, as Floor.saveData writes
			// them; the file holds no count.
			while (!data.isEOF())
			{
				GameObject obj = new GameObject("Floor");
				Floor floor = obj.AddComponent<Floor>();
				floor.loadData(data);
				mFloorList.Add(floor);
			}
		}

		public void saveData(ref BinaryData data)
		{
			foreach (Floor floor in getFloorList())
			{
				floor.saveData(ref data);
			}
		}

		/// <summary>
		/// info must be non-null for cFirstHit, because collisionFloor fills it directly. The other
		/// modes replace info only with a better hit and leave it as passed when nothing is hit.
		/// </summary>
		public Floor rayCastFloor(ref HitInfo info, Vector3 pos, Vector3 vec, RayCastMode mode = RayCastMode.cFirstHit)
		{
			switch (mode)
			{
				case RayCastMode.cFirstHit:
					foreach (Floor floor in getFloorList())
					{
						if (collisionFloor(ref info, floor, pos, vec))
						{
							return floor;
						}
					}
					break;

				case RayCastMode.cNearest:
					{
						Floor near_floor = null;
						float near_length = float.MaxValue;
						foreach (Floor floor in getFloorList())
						{
							HitInfo cur_info = new HitInfo();
							if (collisionFloor(ref cur_info, floor, pos, vec))
							{
								Vector3 diff_vec = cur_info.HitPosition - pos;
								if (diff_vec.sqrMagnitude < near_length)
								{
									near_floor = floor;
									info = cur_info;
									near_length = diff_vec.sqrMagnitude;
								}
							}
						}
						return near_floor;
					}

				case RayCastMode.cFarthest:
					{
						Floor far_floor = null;
						float far_length = 0.0f;
						foreach (Floor floor in getFloorList())
						{
							HitInfo cur_info = new HitInfo();
							if (collisionFloor(ref cur_info, floor, pos, vec))
							{
								Vector3 diff_vec = cur_info.HitPosition - pos;
								if (diff_vec.sqrMagnitude > far_length)
								{
									far_floor = floor;
									info = cur_info;
									far_length = diff_vec.sqrMagnitude;
								}
							}
						}
						return far_floor;
					}
			}

			return null;
		}

		/// <summary>
		/// Tests the segment from pos to pos+vec against the floor. The signed distances of both
		/// ends along the normal must have strictly opposite signs, so an end lying exactly on the
		/// line is not a hit.
		/// </summary>
		public bool collisionFloor(ref HitInfo info, Floor floor, Vector3 pos, Vector3 vec)
		{
			Vector3 from_pos = pos - floor.getPosition();
			Vector3 to_pos = pos + vec - floor.getPosition();

			float fromValue = Math.dotProduct(from_pos, floor.getNormal());
			float toValue = Math.dotProduct(to_pos, floor.getNormal());

			if (fromValue * toValue < 0.0f)
			{
				//0で線を横切る

				float weight = Mathf.Abs(fromValue) / (Mathf.Abs(fromValue) + Mathf.Abs(toValue));
				// Finds the crossing point from the ratio of distances: distances 2 and -6 give
				// weight 2/8 = 0.25, a quarter of the way along vec.
				Vector3 hit_pos = pos + vec * weight;

				// The projection onto the unit direction must lie between 0 and the floor length
				// for the hit to be on the segment.
				float sizeValue = Math.dotProduct(hit_pos - floor.getPosition(), floor.getVector());

				if (0.0f <= sizeValue && sizeValue <= floor.getSize())
				{
					info.ContactAmount = toValue;
					info.HitPosition = hit_pos;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Point test with a tolerance box: the perpendicular distance must be strictly under
		/// margin, and the position along the floor within margin past either end. With size 10 and
		/// margin 1, a point 10.5 along and 0.5 off counts as a hit.
		/// </summary>
		public bool collisionFloor(Floor floor, Vector3 pos, float margin)
		{
			Vector3 from_pos = pos - floor.getPosition();

			float fromValue = Math.dotProduct(from_pos, floor.getNormal());

			if (margin > Mathf.Abs(fromValue))
			{
				float sizeValue = Math.dotProduct(from_pos, floor.getVector());

				if (-margin <= sizeValue && sizeValue <= (floor.getSize() + margin))
				{
					return true;
				}
			}

			return false;
		}
	}
}
