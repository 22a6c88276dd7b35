// Stands in for the engine's geometry types: Rect, Bounds, Ray and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	[Serializable]
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, oa = o.min, ob = o.max;
			return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
		}
		public Vector3 ClosestPoint(Vector3 p) { return Vector3.Max(min, Vector3.Min(max, p)); }

		public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public override bool Equals(object other) { return other is Bounds && this == (Bounds)other; }
		public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
	}

	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		static Dictionary<string, int> names;

		// Layer names come from the game's own `Layers` enum once its assembly is loaded, else Unity's built-in ones.
		static Dictionary<string, int> Names
		{
			get
			{
				if (names != null) { return names; }
				Dictionary<string, int> d = new Dictionary<string, int>();
				d["Default"] = 0; d["TransparentFX"] = 1; d["Ignore Raycast"] = 2; d["Water"] = 4; d["UI"] = 5;
				Type layers = null;
				foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); }
					catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t != null && t.IsEnum && t.Name == "Layers") { layers = t; break; }
					}
					if (layers != null) { break; }
				}
				if (layers == null) { return d; }
				// A member's layer name is the string of its [StringValue] attribute when it has one (e.g. "Ignore Raycast").
				foreach (System.Reflection.FieldInfo f in layers.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
				{
					int v = Convert.ToInt32(f.GetValue(null));
					if (v < 0) { continue; }
					string n = f.Name;
					foreach (object a in f.GetCustomAttributes(false))
					{
						System.Reflection.PropertyInfo p = a.GetType().Name.StartsWith("StringValue") ? Array.Find(a.GetType().GetProperties(), q => q.PropertyType == typeof(string)) : null;
						if (p != null) { n = (string)p.GetValue(a, null) ?? n; }
					}
					d[n] = v;
				}
				names = d;
				return d;
			}
		}

		public static int NameToLayer(string layerName)
		{
			int v;
			return layerName != null && Names.TryGetValue(layerName, out v) ? v : -1;
		}
		public static string LayerToName(int layer)
		{
			foreach (KeyValuePair<string, int> p in Names) { if (p.Value == layer) { return p.Key; } }
			return "";
		}
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) { mask |= 1 << l; }
			}
			return mask;
		}
	}
}
