// Stand-in for UnityEngine's 2D physics: colliders answer overlap and raycast queries geometrically; bodies keep the velocity impulses give them, nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public class Collider : Component { public bool isTrigger { get; set; } }

	public abstract class Collider2D : Behaviour {
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		// Closest point of this collider to p, in world space (p itself when inside).
		internal abstract Vector2 Closest(Vector2 p);
		// Distance along the unit direction d from o at which the ray enters this collider, or -1.
		internal abstract float Enter(Vector2 o, Vector2 d, float max);
		internal abstract (Vector2 min, Vector2 max) Box();
		internal static IEnumerable<Collider2D> Live() {
			foreach (var c in Engine.live.ToArray()) if (c is Collider2D col && col.isActiveAndEnabled) yield return col;
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius { get; set; } = 0.5f;
		internal Vector2 Center => transform.TransformPoint(offset);
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override Vector2 Closest(Vector2 p) {
			Vector2 c = Center, d = p - c; float r = WorldRadius;
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
		internal override float Enter(Vector2 o, Vector2 d, float max) {
			Vector2 m = o - Center; float r = WorldRadius, b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - r * r;
			if (c <= 0) return 0;
			float disc = b * b - c;
			if (b > 0 || disc < 0) return -1;
			float t = -b - MathF.Sqrt(disc);
			return t <= max ? t : -1;
		}
		internal override (Vector2, Vector2) Box() { Vector2 c = Center, e = new Vector2(WorldRadius, WorldRadius); return (c - e, c + e); }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size { get; set; } = Vector2.one;
		// The box is tested in the transform's local space, so rotation and scale are honoured.
		internal override Vector2 Closest(Vector2 p) {
			Vector2 l = transform.InverseTransformPoint(p), lo = offset - size / 2, hi = offset + size / 2;
			return transform.TransformPoint(new Vector2(Mathf.Clamp(l.x, lo.x, hi.x), Mathf.Clamp(l.y, lo.y, hi.y)));
		}
		internal override float Enter(Vector2 o, Vector2 d, float max) {
			Vector2 a = transform.InverseTransformPoint(o), b = transform.InverseTransformPoint(o + d * max), lo = offset - size / 2, hi = offset + size / 2;
			float t0 = 0, t1 = 1;
			for (int i = 0; i < 2; i++) {
				float dir = b[i] - a[i];
				if (Mathf.Abs(dir) < 1e-9f) { if (a[i] < lo[i] || a[i] > hi[i]) return -1; continue; }
				float u = (lo[i] - a[i]) / dir, v = (hi[i] - a[i]) / dir;
				t0 = Mathf.Max(t0, Mathf.Min(u, v)); t1 = Mathf.Min(t1, Mathf.Max(u, v));
			}
			return t0 <= t1 ? t0 * max : -1;
		}
		internal override (Vector2, Vector2) Box() {
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 4; i++) {
				Vector2 p = transform.TransformPoint(offset + Vector2.Scale(size / 2, new Vector2(i % 2 == 0 ? -1 : 1, i < 2 ? -1 : 1)));
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y)); max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
			return (min, max);
		}
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity { get; set; }
		public bool isKinematic { get; set; }
		/// <summary>
		/// Uses the transform position, where Unity computes the centre of mass from the attached
		/// colliders.
		/// </summary>
		public Vector2 worldCenterOfMass => transform.position;
		public void AddForce(Vector2 force, ForceMode2D mode) {
			// Every mode adds the vector straight to velocity, ignoring mass and time step,
			// whereas Unity divides by mass and, for Force, also scales by the physics step.
			if (!isKinematic) velocity += force;
		}
	}

	public struct RaycastHit2D {
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D {
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) {
			var l = new List<Collider2D>();
			foreach (var c in Collider2D.Live()) if ((c.Closest(point) - point).magnitude <= radius) l.Add(c);
			return l.ToArray();
		}
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results) {
			var all = OverlapCircleAll(point, radius);
			int n = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, n);
			return n;
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) {
			Vector2 lo = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y)), hi = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
			var l = new List<Collider2D>();
			foreach (var c in Collider2D.Live()) {
				bool hit;
				// Boxes are tested by the world-aligned box around their corners, so a rotated box
				// can be reported when only that outer box touches the area; Unity tests the shape
				// itself.
				if (c is CircleCollider2D cc) { Vector2 m = cc.Center; hit = (new Vector2(Mathf.Clamp(m.x, lo.x, hi.x), Mathf.Clamp(m.y, lo.y, hi.y)) - m).magnitude <= cc.WorldRadius; }
				else { var (a, b) = c.Box(); hit = a.x <= hi.x && b.x >= lo.x && a.y <= hi.y && b.y >= lo.y; }
				if (hit) l.Add(c);
			}
			return l.ToArray();
		}
		/// <summary>Hits along the ray, nearest first; a ray starting inside a collider hits it at distance 0.</summary>
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity) {
			Vector2 d = direction.normalized;
			// An unbounded ray is cut off at a million units, so colliders farther out are missed,
			// unlike Unity.
			float max = float.IsInfinity(distance) ? 1e6f : distance;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Collider2D.Live()) {
				float t = c.Enter(origin, d, max);
				if (t < 0) continue;
				hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++) results[i] = hits[i];
			return count;
		}
	}
}
