// Stands in for the engine's colliders and rigid bodies (world shapes: axis-aligned boxes, spheres, capsules).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A collider's world shape: an axis-aligned box, or a segment a-b swept by a radius (a sphere when a == b).
	internal struct Shape
	{
		public bool box;
		public Vector3 center, extents, a, b;
		public float radius;

		public static Shape Box(Vector3 c, Vector3 e) { Shape s = new Shape(); s.box = true; s.center = c; s.extents = e; return s; }
		public static Shape Segment(Vector3 a, Vector3 b, float r)
		{
			Shape s = new Shape(); s.a = a; s.b = b; s.radius = r; s.center = (a + b) * 0.5f;
			Vector3 half = new Vector3(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y), Mathf.Abs(b.z - a.z)) * 0.5f;
			s.extents = half + new Vector3(r, r, r);
			return s;
		}
		public Bounds bounds { get { return new Bounds(center, extents * 2f); } }

		public static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1E-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}
		public Vector3 ClosestPoint(Vector3 p)
		{
			if (box) { return bounds.ClosestPoint(p); }
			Vector3 s = OnSegment(a, b, p), d = p - s;
			return d.magnitude <= radius ? p : s + d.normalized * radius;
		}
		public float SqrDistance(Vector3 p) { return (ClosestPoint(p) - p).sqrMagnitude; }
		// Smallest distance from the segment p-q to this shape, sampled along the segment.
		public float SegmentDistance(Vector3 p, Vector3 q)
		{
			float best = float.MaxValue;
			for (int i = 0; i <= 16; i++)
			{
				Vector3 x = p + (q - p) * (i / 16f);
				if (!box) { x = OnSegment(p, q, OnSegment(a, b, x)); }
				best = Mathf.Min(best, SqrDistance(x));
			}
			return Mathf.Sqrt(best);
		}
		public bool Overlaps(Shape o)
		{
			if (box && o.box) { return bounds.Intersects(o.bounds); }
			if (box) { return o.Overlaps(this); }
			return o.SegmentDistance(a, b) <= radius;
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return WorldShape().bounds; } }

		internal virtual Shape WorldShape() { return Shape.Box(transform.position, Vector3.zero); }

		internal static Vector3 LossyScale(Transform t)
		{
			Vector3 s = Vector3.one;
			for (; t != null; t = t.parent) { s = Vector3.Scale(s, t.localScale); }
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}
		internal Shape WorldBox(Vector3 localCenter, Vector3 localExtents)
		{
			Bounds b = WorldBounds(transform, localCenter, localExtents);
			return Shape.Box(b.center, b.extents);
		}
		// The world axis-aligned box around a local box (center, half size) of a transform.
		internal static Bounds WorldBounds(Transform t, Vector3 localCenter, Vector3 localExtents)
		{
			Vector3 e = Vector3.Scale(localExtents, LossyScale(t));
			Quaternion q = t.rotation;
			Vector3 rx = q * Vector3.right, ry = q * Vector3.up, rz = q * Vector3.forward;
			Vector3 w = new Vector3(
				Mathf.Abs(rx.x) * e.x + Mathf.Abs(ry.x) * e.y + Mathf.Abs(rz.x) * e.z,
				Mathf.Abs(rx.y) * e.x + Mathf.Abs(ry.y) * e.y + Mathf.Abs(rz.y) * e.z,
				Mathf.Abs(rx.z) * e.x + Mathf.Abs(ry.z) * e.y + Mathf.Abs(rz.z) * e.z);
			return new Bounds(t.TransformPoint(localCenter), w * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		Vector3 m_Size = Vector3.one;
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Shape WorldShape() { return WorldBox(center, m_Size * 0.5f); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		float m_Radius = 0.5f;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		internal override Shape WorldShape()
		{
			Vector3 s = LossyScale(transform), c = transform.TransformPoint(center);
			return Shape.Segment(c, c, m_Radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		float m_Radius = 0.5f, m_Height = 2f;
		int m_Direction = 1;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		internal override Shape WorldShape()
		{
			Vector3 s = LossyScale(transform), axis = Vector3.zero;
			axis[m_Direction] = 1f;
			float r = m_Radius * Mathf.Max(s[(m_Direction + 1) % 3], s[(m_Direction + 2) % 3]);
			float half = Mathf.Max(0f, m_Height * 0.5f * s[m_Direction] - r);
			Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis * half;
			return Shape.Segment(c - d, c + d, r);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		internal override Shape WorldShape()
		{
			// Only the mesh bounds are used, never its triangles, and a missing mesh gives a unit
			// box. Unity tests against the mesh itself.
			Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			return WorldBox(b.center, b.extents);
		}
	}

	public class Rigidbody : Component
	{
		bool m_UseGravity = true, m_Sleeping;
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }
		public bool IsSleeping() { return m_Sleeping; }
		public void Sleep() { m_Sleeping = true; }
		public void WakeUp() { m_Sleeping = false; }
		// A force of one physics step on a body of mass 1.
		public void AddForce(Vector3 force) { m_Sleeping = false; velocity += force * Time.fixedDeltaTime; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 m_Size = Vector2.one;
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
		public override Bounds bounds
		{
			// Rotation is ignored: the size is scaled only by the lossy scale, while Unity's
			// bounds enclose the rotated box.
			get
			{
				Vector3 s = Collider.LossyScale(transform);
				return new Bounds(transform.TransformPoint(offset), Vector3.Scale(new Vector3(m_Size.x, m_Size.y, 0f), s));
			}
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[] m_Points = new Vector2[0];
		public Vector2[] points { get { return m_Points; } set { m_Points = value ?? new Vector2[0]; } }
		public override Bounds bounds
		{
			get
			{
				if (m_Points.Length == 0) { return base.bounds; }
				Bounds b = new Bounds(transform.TransformPoint(m_Points[0] + offset), Vector3.zero);
				foreach (Vector2 p in m_Points) { b.Encapsulate(transform.TransformPoint(p + offset)); }
				return b;
			}
		}
	}
}
