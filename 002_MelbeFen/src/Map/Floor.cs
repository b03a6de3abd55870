/*
 * A single floor segment, stored as a unit direction plus a length, starting at the GameObject
 * position and mirrored by an EdgeCollider2D. setVector keeps the collider, direction, length and
 * normal in step. loadData and saveData use the same fixed-point record of eight signed 4-byte
 * values and one byte.
 */
using MelbeFen.Basis;
using MelbeFen;
using UnityEngine;

namespace MelbeFen.Map
{
	public class Floor : MonoBehaviour
	{
		private Vector3		mVector;
		/// <summary>
		/// The direction rotated a quarter turn clockwise: direction (1,0) gives normal (0,-1).
		/// </summary>
		private Vector3		mNormal;
		private float		mSize;
		private float		mFriction;
		public bool			IsThrough { get; set; }
		public bool			IsWall
		{
			get
			{
				// mVector is the unit direction, so a segment counts as a wall when it is closer to
				// vertical than horizontal.
				return Mathf.Abs(mVector.x) < Mathf.Abs(mVector.y);
			}
		}

		/// <summary>
		/// Fixed-point scale for saved values: 1.25 is written as 12500, and the int cast truncates
		/// toward zero past four decimals.
		/// </summary>
		private const float cPrecision = 10000.0f;

		private EdgeCollider2D mCollider;

		public void loadData(BinaryData data)
		{
			Vector3 pos = new Vector3();

			pos.x = data.readSigned4byte() / cPrecision;
			pos.y = data.readSigned4byte() / cPrecision;
			pos.z = data.readSigned4byte() / cPrecision;
			// Endpoints snap to nearby ends of floors already registered; the floor being loaded
			// is not in the list yet.
			MapMgr.instance.FloorMgr.adjustPoint(ref pos);
			transform.position = pos;

			float x = data.readSigned4byte() / cPrecision;
			float y = data.readSigned4byte() / cPrecision;
			float z = data.readSigned4byte() / cPrecision;
			float size = data.readSigned4byte() / cPrecision;

			//相対から絶対ベクトルへ
			Vector3 target = pos + new Vector3(x, y, z) * size;
			MapMgr.instance.FloorMgr.adjustPoint(ref target);
			setVector(target - pos);

			mFriction = data.readSigned4byte() / cPrecision;
			IsThrough = (data.readUnSigned1byte() == 1);
		}

		public void saveData(ref BinaryData data)
		{
			Vector3 pos = base.transform.position;
			data.writeSigned4byte((int)(pos.x * cPrecision));
			data.writeSigned4byte((int)(pos.y * cPrecision));
			data.writeSigned4byte((int)(pos.z * cPrecision));

			data.writeSigned4byte((int)(getVector().x * cPrecision));
			data.writeSigned4byte((int)(getVector().y * cPrecision));
			data.writeSigned4byte((int)(getVector().z * cPrecision));
			data.writeSigned4byte((int)(mSize * cPrecision));

			data.writeSigned4byte((int)(mFriction * cPrecision));
			data.writeUnSigned1byte(IsThrough ? 1 : 0);
		}

		public void init(Vector3 vec)
		{
			setVector(vec);
			mFriction = 0.9f;
		}

		public void setVector(Vector3 vec)
		{
			// Collider points are local to the transform and use the unnormalized vector, so the
			// collider spans the full length.
			mCollider.points = new Vector2[] { Vector2.zero, vec };
			mVector = vec;
			mSize = mVector.magnitude;
			mVector.Normalize();
			mNormal.x = mVector.y;
			mNormal.y = -mVector.x;
		}

		public Vector3 getVector()
		{
			return mVector;
		}

		public Vector3 getNormal()
		{
			return mNormal;
		}

		public Vector3 getPosition()
		{
			return this.transform.position;
		}

		public Vector3 getScaledVector()
		{
			return getVector() * getSize();
		}

		public float getSize()
		{
			return mSize;
		}

		public float getFriction()
		{
			return mFriction;
		}

		void Awake()
		{
			// AddComponent<Floor> runs Awake at once, so the collider exists before init or
			// loadData calls setVector.
			mCollider = this.gameObject.AddComponent<EdgeCollider2D>();
			this.gameObject.layer = 9;
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}
	}
}
