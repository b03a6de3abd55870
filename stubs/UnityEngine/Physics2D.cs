// Stand-in for the Unity engine (the host program): 2D physics. Rays hit EdgeCollider2D segments; a
// Rigidbody2D moves by its velocity and, with a CircleCollider2D, stops on edges instead of passing them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			Vector2 d = direction.normalized;
			float bestT = distance;
			foreach (EdgeCollider2D edge in edges_())
			{
				if ((layerMask & (1 << edge.gameObject.layer)) == 0) continue;
				Vector2[] p = edge.worldPoints_();
				for (int i = 0; i + 1 < p.Length; i++)
				{
					Vector2 e = p[i + 1] - p[i];
					float den = cross_(d, e);
					if (Mathf.Abs(den) < 1e-9f) continue;
					Vector2 w = p[i] - origin;
					float t = cross_(w, e) / den;
					float s = cross_(w, d) / den;
					if (t < 0 || t > bestT || s < 0 || s > 1) continue;
					bestT = t;
					best.collider = edge;
					best.point = origin + d * t;
				}
			}
			return best;
		}

		static float cross_(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		static List<EdgeCollider2D> edges_()
		{
			List<EdgeCollider2D> list = new List<EdgeCollider2D>();
			foreach (GameObject go in Engine.sObjects)
			{
				foreach (Component c in go.mComponents)
				{
					EdgeCollider2D e = c as EdgeCollider2D;
					if (e != null) list.Add(e);
				}
			}
			return list;
		}

		// One physics step: every body moves by velocity * fixedDeltaTime. Every body in the code has a
		// CircleCollider2D, no constraint on its position and bounciness 0.
		internal static void step()
		{
			List<EdgeCollider2D> edges = edges_();
			foreach (GameObject go in Engine.sObjects.ToArray())
			{
				Rigidbody2D body = go.GetComponent<Rigidbody2D>();
				if (body == null) continue;
				moveBody_(body, go.GetComponent<CircleCollider2D>(), edges);
			}
		}

		static void moveBody_(Rigidbody2D body, CircleCollider2D circle, List<EdgeCollider2D> edges)
		{
			Vector2 v = body.velocity;
			Vector2 pos = body.position;
			Vector2 move = v * Time.fixedDeltaTime;
			float r = circle.radius;
			List<Vector2[]> segs = new List<Vector2[]>();
			foreach (EdgeCollider2D edge in edges)
			{
				Vector2[] p = edge.worldPoints_();
				for (int i = 0; i + 1 < p.Length; i++) segs.Add(new Vector2[] { p[i], p[i + 1] });
			}
			// Push out of edges the circle already overlaps.
			foreach (Vector2[] s in segs)
			{
				Vector2 c = closest_(s[0], s[1], pos);
				Vector2 off = pos - c;
				float dist = off.magnitude;
				if (dist < r - 1e-4f && dist > 1e-6f)
				{
					Vector2 n = off / dist;
					pos = c + n * r;
					v = removeInto_(v, n);
					move = removeInto_(move, n);
				}
			}
			// Sweep the circle along its move; at a contact stop there, drop the motion into the edge and slide on.
			for (int iter = 0; iter < 4 && move.sqrMagnitude > 1e-12f; iter++)
			{
				float bestT = 1;
				Vector2 bestN = Vector2.zero;
				foreach (Vector2[] s in segs)
				{
					Vector2 n;
					float t = sweep_(pos, move, r, s[0], s[1], out n);
					if (t < bestT) { bestT = t; bestN = n; }
				}
				if (bestN == Vector2.zero)
				{
					pos += move;
					break;
				}
				pos += move * bestT + bestN * 1e-4f;
				move = removeInto_(move * (1 - bestT), bestN);
				v = removeInto_(v, bestN);
			}
			body.position = pos;
			body.velocity = v;
		}

		static Vector2 removeInto_(Vector2 v, Vector2 n)
		{
			float into = Vector2.Dot(v, n);
			return into < 0 ? v - n * into : v;
		}

		static Vector2 closest_(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 e = b - a;
			float l2 = e.sqrMagnitude;
			float t = l2 > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, e) / l2) : 0;
			return a + e * t;
		}

		// Fraction (0..1) of the move at which a circle of radius r at c touches segment ab (2 if never).
		static float sweep_(Vector2 c, Vector2 m, float r, Vector2 a, Vector2 b, out Vector2 normal)
		{
			float best = 2;
			normal = Vector2.zero;
			Vector2 e = b - a;
			float len = e.magnitude;
			if (len > 1e-9f)
			{
				Vector2 n = new Vector2(-e.y, e.x) / len;
				float d0 = Vector2.Dot(c - a, n);
				if (d0 < 0) { n = -n; d0 = -d0; }
				float approach = -Vector2.Dot(m, n);
				if (approach > 1e-9f && d0 >= r - 1e-4f)
				{
					float t = Mathf.Max(0, (d0 - r) / approach);
					Vector2 hit = c + m * t - n * r;
					float s = Vector2.Dot(hit - a, e) / (len * len);
					if (t <= 1 && s >= 0 && s <= 1) { best = t; normal = n; }
				}
			}
			foreach (Vector2 p in new Vector2[] { a, b })
			{
				// |c + m t - p| = r
				Vector2 f = c - p;
				float qa = Vector2.Dot(m, m), qb = 2 * Vector2.Dot(f, m), qc = Vector2.Dot(f, f) - r * r;
				if (qa < 1e-12f || qb >= 0) continue;
				float disc = qb * qb - 4 * qa * qc;
				if (disc < 0) continue;
				float t = Mathf.Max(0, (-qb - Mathf.Sqrt(disc)) / (2 * qa));
				if (qc < -1e-3f) continue;
				Vector2 n = (c + m * t - p).normalized;
				if (t <= 1 && t < best && Vector2.Dot(m, n) < -1e-4f * Mathf.Sqrt(qa))
				{
					best = t;
					normal = n;
				}
			}
			return best;
		}
	}
}
