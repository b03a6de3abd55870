// Stand-in for the Unity engine (the host program): 2D rigid body and colliders.
namespace UnityEngine
{
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

	public class PhysicsMaterial2D : Object
	{
		public float bounciness { get; set; }
		public float friction { get; set; } = 0.4f;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		// The body's position is its transform's.
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[] { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

		internal Vector2[] worldPoints_()
		{
			Vector2 o = transform.position;
			Vector2[] p = new Vector2[points.Length];
			for (int i = 0; i < p.Length; i++) p[i] = points[i] + o;
			return p;
		}
	}
}
