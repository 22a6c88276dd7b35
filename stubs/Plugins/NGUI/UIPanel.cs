// Stands in for NGUI's UIPanel, UIRoot, UICamera and UIDrawCall: they keep the settings made on them and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

/// <summary>
/// NGUI's UIPanel draws and clips its widgets; this one only keeps the values.
/// </summary>
public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }

	[SerializeField] float mAlpha = 1f;
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector2 clipOffset;
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int sortingOrder;
	public bool generateNormals;
	public bool cullWhileDragging = true;
	public bool softBorderPadding = true;
	public bool widgetsAreStatic;
	public bool showInPanelTool = true;

	public Vector2 GetViewSize()
	{
		if (clipping != UIDrawCall.Clipping.None) return new Vector2(baseClipRegion.z, baseClipRegion.w);
		return NGUITools.screenSize;
	}

	// Center of the visible region in the panel's own space.
	internal Vector2 viewCenter
	{
		get
		{
			if (clipping == UIDrawCall.Clipping.None) return Vector2.zero;
			return new Vector2(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y);
		}
	}

	internal override float[] GetSides(Transform relativeTo)
	{
		Vector2 c = viewCenter, s = GetViewSize() * 0.5f;
		Vector3 a = transform.TransformPoint(new Vector3(c.x - s.x, c.y - s.y, 0f));
		Vector3 b = transform.TransformPoint(new Vector3(c.x + s.x, c.y + s.y, 0f));
		if (relativeTo)
		{
			a = relativeTo.InverseTransformPoint(a);
			b = relativeTo.InverseTransformPoint(b);
		}
		return new[] { Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y) };
	}
}

/// <summary>
/// Unlike NGUI's UIRoot, which rescales its transform from these settings, this stub never changes
/// its scale.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
	public bool fitHeight = true;
}

/// <summary>
/// Unlike NGUI's UICamera, this stub raycasts nothing and sends no press, click or drag events; it
/// only joins and leaves list.
/// </summary>
public class UICamera : MonoBehaviour
{
	public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

	public static List<UICamera> list = new List<UICamera>();

	public EventType eventType = EventType.UI_3D;
	public LayerMask eventReceiverMask = -1;
	public bool eventsGoToColliders;
	public bool debug;
	public bool commandClick = true;
	public bool allowMultiTouch = true;
	public bool autoHideCursor = true;
	public bool stickyTooltip = true;
	public bool longPressTooltip;
	public float tooltipDelay = 1f;
	public float rangeDistance = -1f;
	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;
	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;
	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";
	public string scrollAxisName = "Mouse ScrollWheel";
	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
