// Stands in for the engine's rendering objects (renderers, materials, textures, meshes, lines, gradients): they keep values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Shared = new Material[0];
		bool m_Instanced;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Visibility here means only enabled and active in the hierarchy. Unity's isVisible is
		/// true only while some camera would draw the renderer.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public string sortingLayerName { get; set; }
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return m_Shared.Length > 0 ? m_Shared[0] : null; } set { m_Shared = new Material[] { value }; m_Instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; } }
		// The first read of material(s) gives this renderer its own copies of the shared materials.
		public Material material
		{
			get { Instance(); if (m_Shared.Length == 0) { sharedMaterial = new Material((Shader)null); m_Instanced = true; } return m_Shared[0]; }
			set { sharedMaterial = value; }
		}
		public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; } }
		void Instance()
		{
			if (m_Instanced) { return; }
			for (int i = 0; i < m_Shared.Length; i++) { if (m_Shared[i] != null) { m_Shared[i] = new Material(m_Shared[i]); } }
			m_Instanced = true;
		}
		public virtual Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh m = f != null ? f.sharedMesh : null;
				Bounds b = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Collider.WorldBounds(transform, b.center, b.extents);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Every name yields a new shader carrying that name, even a name that matches no shader.
		/// Unity's Shader.Find gives null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
		/// <summary>
		/// This is a fixed 2000 for every shader. In Unity each shader reports its own queue, so a
		/// transparent shader reports a higher value.
		/// </summary>
		public int renderQueue { get { return 2000; } }
	}

	public class Material : Object
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			values = new Dictionary<string, object>(source.values);
		}
		public Shader shader { get; set; }
		public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); } set { m_RenderQueue = value; } }

		T Get<T>(string key, T fallback) { object v; return values.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST.offset", Vector2.zero); } set { values["_MainTex_ST.offset"] = value; } }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureScale(string name, Vector2 value) { values[name + "_ST.scale"] = value; }
	}

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { Resize(width, height); }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; return true; }
		/// <summary>
		/// Apply does nothing, as no pixels are kept. In Unity it uploads the texture's changed
		/// pixels to the GPU.
		/// </summary>
		public void Apply() { }
		// Reads the size from PNG or JPEG data; the pixels themselves are not decoded.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) { return false; }
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
			{
				if (data[i] != 0xFF) { return false; }
				byte marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xC3)
				{
					Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
					return true;
				}
				i += 2 + ((data[i + 2] << 8) | data[i + 3]);
			}
			return false;
		}
	}

	public class LineRenderer : Renderer
	{
		List<Vector3> points = new List<Vector3>();
		float m_StartWidth = 1f, m_EndWidth = 1f;
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
		public Color startColor { get; set; }
		public Color endColor { get; set; }
		public int positionCount { get { return points.Count; } set { SetVertexCount(value); } }
		public void SetVertexCount(int count)
		{
			while (points.Count > count) { points.RemoveAt(points.Count - 1); }
			while (points.Count < count) { points.Add(Vector3.zero); }
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Count; i++) { points[i] = positions[i]; } }
		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		float m_Time = 5f, m_StartWidth = 1f, m_EndWidth = 1f;
		public float time { get { return m_Time; } set { m_Time = value; } }
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { m_ColorKeys = Sorted(colorKeys, k => k.time); m_AlphaKeys = Sorted(alphaKeys, k => k.time); }

		static T[] Sorted<T>(T[] keys, Func<T, float> time)
		{
			T[] k = (T[])(keys ?? new T[0]).Clone();
			Array.Sort(k, (a, b) => time(a).CompareTo(time(b)));
			return k;
		}
		// Linear between the keys on both sides of t; the first and last key hold beyond the ends.
		static Vector4 Sample<T>(T[] keys, Func<T, float> time, Func<T, Vector4> value, float t)
		{
			if (keys.Length == 0) { return new Vector4(1f, 1f, 1f, 1f); }
			if (t <= time(keys[0])) { return value(keys[0]); }
			for (int i = 1; i < keys.Length; i++)
			{
				if (t <= time(keys[i]))
				{
					float span = time(keys[i]) - time(keys[i - 1]);
					return Vector4.Lerp(value(keys[i - 1]), value(keys[i]), span > 0f ? (t - time(keys[i - 1])) / span : 1f);
				}
			}
			return value(keys[keys.Length - 1]);
		}
		public Color Evaluate(float time)
		{
			Color c = Sample(m_ColorKeys, k => k.time, k => (Vector4)k.color, time);
			c.a = Sample(m_AlphaKeys, k => k.time, k => new Vector4(k.alpha, 0f, 0f, 0f), time).x;
			return c;
		}
	}
}
