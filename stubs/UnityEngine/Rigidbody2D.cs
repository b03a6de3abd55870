// Stand-in for the Unity engine (the host program): 2D rigid body and colliders.
namespace UnityEngine
{
	public enum RigidbodyConstraints2D { FreezeRotation = 4 }

	public enum CollisionDetectionMode2D { Continuous = 1 }

	public class PhysicsMaterial2D : Object
	{
		public float bounciness { get; set; }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		/// <summary>
		/// Stored only: unlike Unity's physics, this stub's step never reads constraints, collision
		/// detection mode or bounciness.
		/// </summary>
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
		public Vector2[] points { get; set; }

		internal Vector2[] worldPoints_()
		{
			Vector2 o = transform.position;
			Vector2[] p = new Vector2[points.Length];
			for (int i = 0; i < p.Length; i++) p[i] = points[i] + o;
			return p;
		}
	}
}
