// Stands in for UnityEngine.Physics: ray, sphere and box queries against the enabled colliders, and trigger messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		// The enabled colliders on active objects whose layer is in the mask.
		static List<Collider> Live(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0) { list.Add(c); }
			}
			return list;
		}

		// Sweeps a point (inflated by a sphere radius or box half size) along a ray against one collider.
		// Like the engine, a collider the swept shape already overlaps at the start is not hit.
		internal static bool Sweep(Collider c, Vector3 origin, Vector3 dir, float maxDistance, Vector3 half, float radius, out RaycastHit hit)
		{
			hit = new RaycastHit();
			dir = dir.normalized;
			Shape s = c.WorldShape();
			float t;
			Vector3 n;
			bool ok;
			if (s.box || half != Vector3.zero)
			{
				Vector3 inflate = half + new Vector3(radius, radius, radius);
				ok = RayBox(origin, dir, s.center, s.extents + inflate, out t, out n);
				if (ok) { hit.point = origin + dir * t - Vector3.Scale(n, inflate); }
			}
			else
			{
				ok = RayCapsule(origin, dir, s.a, s.b, s.radius + radius, out t, out n);
				if (ok) { hit.point = origin + dir * t - n * radius; }
			}
			if (!ok || t > maxDistance) { return false; }
			hit.m_Collider = c;
			hit.normal = n;
			hit.distance = t;
			return true;
		}

		static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3 e, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			float tmin = float.MinValue, tmax = float.MaxValue;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				float lo = c[i] - e[i], hi = c[i] + e[i];
				if (Mathf.Abs(d[i]) < 1E-08f)
				{
					if (o[i] < lo || o[i] > hi) { return false; }
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) { return false; }
			}
			if (tmin < 0f) { return false; }
			t = tmin;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			return true;
		}

		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - r * r, disc = b * b - q;
			t = disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
			return q > 0f && t >= 0f;
		}

		static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t, out Vector3 n)
		{
			t = float.MaxValue;
			n = Vector3.zero;
			if ((Shape.OnSegment(a, b, o) - o).sqrMagnitude <= r * r) { return false; }
			float ts;
			if (RaySphere(o, d, a, r, out ts) && ts < t) { t = ts; }
			if (RaySphere(o, d, b, r, out ts) && ts < t) { t = ts; }
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len > 1E-06f)
			{
				Vector3 u = ab / len, oc = o - a;
				Vector3 dp = d - u * Vector3.Dot(d, u), op = oc - u * Vector3.Dot(oc, u);
				float A = dp.sqrMagnitude, B = Vector3.Dot(op, dp), C = op.sqrMagnitude - r * r, disc = B * B - A * C;
				if (A > 1E-10f && disc >= 0f)
				{
					ts = (-B - Mathf.Sqrt(disc)) / A;
					float along = Vector3.Dot(oc + d * ts, u);
					if (ts >= 0f && along >= 0f && along <= len && ts < t) { t = ts; }
				}
			}
			if (t == float.MaxValue) { return false; }
			Vector3 p = o + d * t;
			n = (p - Shape.OnSegment(a, b, p)).normalized;
			return true;
		}

		static RaycastHit[] CastAll(Vector3 origin, Vector3 dir, float maxDistance, Vector3 half, float radius, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live(layerMask))
			{
				RaycastHit h;
				if (Sweep(c, origin, dir, maxDistance, half, radius, out h)) { hits.Add(h); }
			}
			// Hits come back sorted nearest first. Unity's RaycastAll and BoxCastAll give them in
			// no set order, so code written against Unity cannot count on this.
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static bool CastFirst(Vector3 origin, Vector3 dir, float maxDistance, Vector3 half, float radius, int layerMask, out RaycastHit hit)
		{
			RaycastHit[] all = CastAll(origin, dir, maxDistance, half, radius, layerMask);
			hit = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return CastFirst(ray.origin, ray.direction, maxDistance, Vector3.zero, 0f, layerMask, out h);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(ray.origin, ray.direction, maxDistance, Vector3.zero, 0f, layerMask, out hitInfo);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(ray.origin, ray.direction, maxDistance, Vector3.zero, 0f, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(ray.origin, ray.direction, maxDistance, Vector3.zero, radius, layerMask, out hitInfo);
		}
		// The cast box stays axis-aligned: its orientation is not used.
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(center, direction, maxDistance, Abs(halfExtents), 0f, layerMask, out hitInfo);
		}
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(center, direction, maxDistance, Abs(halfExtents), 0f, layerMask);
		}
		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Overlap(Shape.Segment(position, position, radius), layerMask);
		}
		/// <summary>
		/// Orientation is ignored here too and the box stays axis-aligned, whereas Unity rotates
		/// the box by it.
		/// </summary>
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
		{
			return Overlap(Shape.Box(center, Abs(halfExtents)), layerMask);
		}
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
		{
			return OverlapBox(center, halfExtents, Quaternion.identity);
		}
		static Collider[] Overlap(Shape s, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live(layerMask))
			{
				if (s.Overlaps(c.WorldShape())) { found.Add(c); }
			}
			return found.ToArray();
		}

		struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public bool Equals(Pair o) { return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) + RuntimeHelpers.GetHashCode(b); }
		}
		static HashSet<Pair> touching = new HashSet<Pair>();
		static Dictionary<Collider, Bounds> lastBounds = new Dictionary<Collider, Bounds>();

		// One physics step, called by the frame loop each frame: a pair of colliders, one a trigger, that overlap
		// (after one of them moved, or one has a rigid body) get OnTriggerEnter, then OnTriggerStay while they
		// overlap, and OnTriggerExit when they part; each object is told about the other's collider.
		public static void Step()
		{
			List<Collider> live = Live(AllLayers);
			int n = live.Count;
			Shape[] shapes = new Shape[n];
			bool[] active = new bool[n];
			Dictionary<Collider, Bounds> now = new Dictionary<Collider, Bounds>();
			for (int i = 0; i < n; i++)
			{
				shapes[i] = live[i].WorldShape();
				Bounds b = shapes[i].bounds, before;
				now[live[i]] = b;
				// A pair is tested when one of its colliders moved since the last step or has a
				// rigid body. So two colliders with no rigid body still raise trigger messages
				// when one is moved, while Unity sends none unless at least one of them has a
				// Rigidbody.
				active[i] = (lastBounds.TryGetValue(live[i], out before) && before != b) || live[i].attachedRigidbody != null;
			}
			lastBounds = now;
			HashSet<Pair> next = new HashSet<Pair>();
			List<Pair> entered = new List<Pair>(), stayed = new List<Pair>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider a = live[i], b = live[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) { continue; }
					Pair p = new Pair { a = a, b = b };
					bool was = touching.Contains(p);
					if ((was || active[i] || active[j]) && shapes[i].Overlaps(shapes[j]))
					{
						next.Add(p);
						(was ? stayed : entered).Add(p);
					}
				}
			}
			List<Pair> exited = new List<Pair>();
			foreach (Pair p in touching)
			{
				if (!next.Contains(p) && now.ContainsKey(p.a) && now.ContainsKey(p.b)) { exited.Add(p); }
			}
			touching = next;
			// These messages go out once per call. Unity sends trigger messages from its
			// fixed-rate physics step rather than once a frame.
			Send(entered, "OnTriggerEnter");
			Send(stayed, "OnTriggerStay");
			Send(exited, "OnTriggerExit");
		}

		static void Send(List<Pair> pairs, string message)
		{
			foreach (Pair p in pairs)
			{
				if (p.a != null && p.b != null) { p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver); }
				if (p.a != null && p.b != null) { p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver); }
			}
		}
	}
}
