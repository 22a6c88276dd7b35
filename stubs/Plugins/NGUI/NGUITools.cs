// Stands in for NGUI's NGUITools and NGUIMath helpers.
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	public static GameObject AddChild(GameObject parent)
	{
		return Attach(parent, new GameObject("GameObject"));
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		// A null prefab gives an empty child here, where NGUI passes it to Instantiate, which
		// throws.
		if (prefab == null) return AddChild(parent);
		// The clone keeps Unity's "(Clone)" name; NGUI renames it to the prefab's name.
		return Attach(parent, (GameObject)Object.Instantiate(prefab));
	}

	public static GameObject AddChildPosition(GameObject parent, GameObject prefab, Vector3 localPosition)
	{
		GameObject go = AddChild(parent, prefab);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Detaches the object at once (so its parent no longer counts it) and destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj is Transform ? ((Transform)obj).gameObject : obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
			Object.Destroy(go);
		}
		else Object.Destroy(obj);
	}

	public static void DestroyChildren(this Transform t)
	{
		Transform[] children = new Transform[t.childCount];
		for (int i = 0; i < children.Length; i++) children[i] = t.GetChild(i);
		foreach (Transform child in children) Destroy(child.gameObject);
	}

	// The component the object already has (a placeholder's GetComponent would add a missing one).
	internal static T Peek<T>(GameObject go) where T : Component
	{
		T[] all = go != null ? go.GetComponents<T>() : null;
		return all != null && all.Length > 0 ? all[0] : null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = Peek<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return null;
	}
}

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	// A world point seen by worldCam, as a local point of relativeTo's parent under uiCam.
	public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
	{
		worldPos = uiCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(worldPos));
		if (relativeTo == null || relativeTo.parent == null) return worldPos;
		return relativeTo.parent.InverseTransformPoint(worldPos);
	}

	// Bounds (min x, min y, max x, max y) of the active widgets under content, in relativeTo's space; null when there are none.
	internal static float[] CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		float[] r = null;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			float[] s = w.GetSides(relativeTo);
			if (r == null) r = s;
			else r = new[] { Mathf.Min(r[0], s[0]), Mathf.Min(r[1], s[1]), Mathf.Max(r[2], s[2]), Mathf.Max(r[3], s[3]) };
		}
		return r;
	}
}
