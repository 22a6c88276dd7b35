// Stands in for NGUI's layout components: UIGrid, UITable, UIWrapContent and UICenterOnChild.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		Comparison<Transform> cmp = sorting == Sorting.Alphabetic ? SortByName : sorting == Sorting.Horizontal ? SortHorizontal
			: sorting == Sorting.Vertical ? (Comparison<Transform>)SortVertical : sorting == Sorting.Custom ? onCustomSort : null;
		if (cmp != null) StableSort(list, cmp);
		return list;
	}

	internal static void StableSort(List<Transform> list, Comparison<Transform> cmp)
	{
		List<Transform> copy = new List<Transform>(list);
		list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b)); });
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	protected virtual void Start() { Reposition(); }

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			// CellSnap is laid out as Horizontal here, whereas NGUI's UIGrid snaps each child's
			// own position to the nearest cell.
			t.localPosition = arrangement == Arrangement.Vertical
				? new Vector3(cellWidth * y, -cellHeight * x, z)
				: new Vector3(cellWidth * x, -cellHeight * y, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}
}

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		Comparison<Transform> cmp = sorting == Sorting.Alphabetic ? UIGrid.SortByName : sorting == Sorting.Horizontal ? UIGrid.SortHorizontal
			: sorting == Sorting.Vertical ? (Comparison<Transform>)UIGrid.SortVertical : sorting == Sorting.Custom ? onCustomSort : null;
		if (cmp != null) UIGrid.StableSort(list, cmp);
		return list;
	}

	protected virtual void Start() { Reposition(); }

	// Each child takes the bounds of its widgets (scaled by its own scale); columns and rows take their widest and tallest child.
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int n = list.Count, cols = columns > 0 ? Mathf.Min(columns, Mathf.Max(n, 1)) : Mathf.Max(n, 1);
		float[][] b = new float[n][];
		float[] colW = new float[cols];
		float[] rowH = new float[(n + cols - 1) / cols + 1];
		for (int i = 0; i < n; i++)
		{
			Transform t = list[i];
			float[] r = NGUIMath.CalculateRelativeWidgetBounds(t, t) ?? new float[4];
			Vector3 s = t.localScale;
			b[i] = new[] { r[0] * s.x, r[1] * s.y, r[2] * s.x, r[3] * s.y };
			colW[i % cols] = Mathf.Max(colW[i % cols], b[i][2] - b[i][0]);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], b[i][3] - b[i][1]);
		}
		float xOff = 0f, yOff = 0f;
		for (int i = 0; i < n; i++)
		{
			int x = i % cols, y = i / cols;
			if (x == 0 && y > 0) yOff += rowH[y - 1] + padding.y * 2f;
			xOff = 0f;
			for (int c = 0; c < x; c++) xOff += colW[c] + padding.x * 2f;
			Vector3 pos = list[i].localPosition;
			pos.x = xOff + padding.x - b[i][0];
			pos.y = direction == Direction.Down ? -(yOff + padding.y) - b[i][3] : yOff + padding.y - b[i][1];
			list[i].localPosition = pos;
		}
		if (onReposition != null) onReposition();
	}
}

/// <summary>
/// In this stub, children are placed only when SortAlphabetically runs and never move again as the
/// view scrolls. NGUI's UIWrapContent recycles items from one end to the other while the view
/// scrolls.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public OnInitializeItem onInitializeItem;

	bool horizontal
	{
		get
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			return sv == null || sv.movement != UIScrollView.Movement.Vertical;
		}
	}

	List<Transform> Children()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}

	public void SortAlphabetically()
	{
		List<Transform> list = Children();
		UIGrid.StableSort(list, UIGrid.SortByName);
		ResetChildPositions(list);
	}

	void ResetChildPositions(List<Transform> list)
	{
		bool h = horizontal;
		for (int i = 0; i < list.Count; i++)
		{
			Transform t = list[i];
			t.localPosition = h ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			if (onInitializeItem != null) onInitializeItem(t.gameObject, i, h ? i : -i);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public delegate void OnFinished();

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public OnFinished onFinished;
	GameObject mCentered;
	bool mMoving;

	public GameObject centeredObject { get { return mCentered; } }

	protected virtual void OnEnable() { Recenter(); }

	// The spring ends in the frame after the move.
	protected virtual void Update()
	{
		if (!mMoving) return;
		mMoving = false;
		if (onFinished != null) onFinished();
	}

	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null) return;
		sv.centerOnChild = this;
		Vector2 c = sv.panel.viewCenter;
		Vector3 center = sv.transform.TransformPoint(new Vector3(c.x, c.y, 0f));
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t;
			}
		}
		if (closest != null) CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null || target == null) return;
		sv.centerOnChild = this;
		Vector2 c = sv.panel.viewCenter;
		Vector3 offset = sv.transform.InverseTransformPoint(target.position) - new Vector3(c.x, c.y, 0f);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		// The scroll view jumps to the target at once and springStrength is ignored, unlike NGUI,
		// which springs the panel there over several frames.
		sv.MoveRelative(-offset);
		mCentered = target.gameObject;
		mMoving = true;
		if (onCenter != null) onCenter(mCentered);
	}
}
