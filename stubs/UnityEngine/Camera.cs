// Stands in for UnityEngine.Camera: keeps its settings and projects points (perspective or orthographic) from its transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

	public class Camera : Behaviour
	{
		float m_Fov = 60f, m_OrthoSize = 5f, m_Near = 0.3f, m_Far = 1000f;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		int m_CullingMask = -1;
		/// <summary>
		/// Nothing is rendered here: the clear flags, culling mask, rendering path and HDR settings
		/// are only stored.
		/// </summary>
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		bool m_Occlusion = true;

		public float fieldOfView { get { return m_Fov; } set { m_Fov = value; } }
		public bool orthographic { get; set; }
		public float orthographicSize { get { return m_OrthoSize; } set { m_OrthoSize = value; } }
		public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
		public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get; set; }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public RenderingPath renderingPath { get; set; }
		public bool useOcclusionCulling { get { return m_Occlusion; } set { m_Occlusion = value; } }
		public bool hdr { get; set; }
		public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); } }
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		static List<Camera> Enabled()
		{
			List<Camera> list = new List<Camera>();
			foreach (Camera c in FindObjectsOfType<Camera>()) { if (c != null && c.enabled && c.gameObject.activeInHierarchy) { list.Add(c); } }
			list.Sort((a, b) => a.depth.CompareTo(b.depth));
			return list;
		}
		public static Camera[] allCameras { get { return Enabled().ToArray(); } }
		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				// Unity gives null when no enabled camera is tagged MainCamera, but this stub
				// falls back to the enabled camera with the lowest depth.
				List<Camera> list = Enabled();
				Camera tagged = list.Find(c => c.gameObject.tag == "MainCamera");
				return tagged != null ? tagged : (list.Count > 0 ? list[0] : null);
			}
		}

		// Half width and height of the view at the given distance in front of the camera.
		Vector2 HalfSize(float distance)
		{
			float h = orthographic ? m_OrthoSize : Mathf.Tan(m_Fov * 0.5f * Mathf.Deg2Rad) * distance;
			return new Vector2(h * aspect, h);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize(local.z);
			if (half.x == 0f || half.y == 0f) { return new Vector3(0.5f, 0.5f, local.z); }
			return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_Near));
			return new Ray(near, orthographic ? transform.rotation * Vector3.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
