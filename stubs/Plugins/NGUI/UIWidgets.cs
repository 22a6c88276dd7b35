// Stands in for NGUI's rectangles and widgets: UIRect (anchors), UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData, UISpriteAnimation.
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public UIRect rect;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	[SerializeField] float mAlpha = 1f;
	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public bool isAnchored
	{
		get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
	}

	// Left, bottom, right, top of this rect in relativeTo's space (null when it has no size of its own).
	internal virtual float[] GetSides(Transform relativeTo) { return null; }

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go, 0, 0, 0, 0);
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
		ResetAndUpdateAnchors();
	}

	public void ResetAnchors()
	{
		foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
			a.rect = a.target ? NGUITools.Peek<UIRect>(a.target.gameObject) : null;
	}

	public void ResetAndUpdateAnchors()
	{
		ResetAnchors();
		UpdateAnchors();
	}

	public void UpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	// Side of an anchor target in this rect's parent space: 0 left, 1 bottom, 2 right, 3 top.
	protected float AnchorValue(AnchorPoint a, bool horizontal, float current)
	{
		if (!a.target) return current;
		Transform parent = transform.parent;
		float[] s = a.rect ? a.rect.GetSides(parent) : null;
		if (s == null)
		{
			Vector3 p = parent ? parent.InverseTransformPoint(a.target.position) : a.target.position;
			s = new[] { p.x, p.y, p.x, p.y };
		}
		float lo = horizontal ? s[0] : s[1], hi = horizontal ? s[2] : s[3];
		return Mathf.Lerp(lo, hi, a.relative) + a.absolute;
	}

	protected virtual void OnAnchor() { }

	/// <summary>
	/// Anchors are refreshed every frame while any is set. NGUI can also update them only on enable
	/// or start, a choice this stub lacks.
	/// </summary>
	protected virtual void Update()
	{
		if (isAnchored) UpdateAnchors();
	}
}

/// <summary>
/// NGUI's UIWidget builds geometry and draws through a panel; this one only holds size, color,
/// depth and pivot.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;
	[SerializeField] Pivot mPivot = Pivot.Center;
	public bool autoResizeBoxCollider;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 2); if (autoResizeBoxCollider) ResizeCollider(); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); if (autoResizeBoxCollider) ResizeCollider(); }
	}

	// Corners of the widget in its own space: x0, y0, x1, y1.
	internal float[] localRect
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			return new[] { x0, y0, x0 + mWidth, y0 + mHeight };
		}
	}

	internal override float[] GetSides(Transform relativeTo)
	{
		float[] r = localRect;
		Vector3 a = transform.TransformPoint(new Vector3(r[0], r[1], 0f));
		Vector3 b = transform.TransformPoint(new Vector3(r[2], r[3], 0f));
		if (relativeTo)
		{
			a = relativeTo.InverseTransformPoint(a);
			b = relativeTo.InverseTransformPoint(b);
		}
		return new[] { Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y) };
	}

	protected override void OnAnchor()
	{
		float[] cur = GetSides(transform.parent);
		float l = AnchorValue(leftAnchor, true, cur[0]);
		float r = AnchorValue(rightAnchor, true, cur[2]);
		float b = AnchorValue(bottomAnchor, false, cur[1]);
		float t = AnchorValue(topAnchor, false, cur[3]);
		Vector2 po = pivotOffset;
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Lerp(l, r, po.x);
		pos.y = Mathf.Lerp(b, t, po.y);
		transform.localPosition = pos;
		Vector3 s = transform.localScale;
		width = Mathf.RoundToInt((r - l) / (s.x != 0f ? s.x : 1f));
		height = Mathf.RoundToInt((t - b) / (s.y != 0f ? s.y : 1f));
	}

	public void ResizeCollider()
	{
		BoxCollider box = NGUITools.Peek<BoxCollider>(gameObject);
		if (box == null) return;
		float[] r = localRect;
		box.center = new Vector3((r[0] + r[2]) * 0.5f, (r[1] + r[3]) * 0.5f, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

/// <summary>
/// Only the text is kept: NGUI's UILabel also renders it with a font and applies its overflow
/// setting.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public int fontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
	public string spriteName;
	UIAtlas mAtlas;
	// The atlas is art that is not in the repo: a sprite that no code gave one has a blank atlas (no sprites).
	public UIAtlas atlas { get { return mAtlas ?? (mAtlas = Resources.Load<UIAtlas>("UIAtlas")); } set { mAtlas = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width, height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	bool mActive = true;
	int mIndex;
	float mDelta;
	List<string> mNames;

	public bool isPlaying { get { return mActive; } }

	List<string> Frames()
	{
		// The list is built once, so changing namePrefix afterwards keeps the old frames here.
		// NGUI's namePrefix setter rebuilds the list.
		if (mNames != null) return mNames;
		mNames = new List<string>();
		UISprite sprite = NGUITools.Peek<UISprite>(gameObject);
		if (sprite != null && sprite.atlas != null)
			foreach (UISpriteData s in sprite.atlas.spriteList)
				if (string.IsNullOrEmpty(namePrefix) || s.name.StartsWith(namePrefix)) mNames.Add(s.name);
		mNames.Sort();
		return mNames;
	}

	void Update()
	{
		List<string> frames = Frames();
		if (!mActive || frames.Count < 2 || framesPerSecond <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= frames.Count)
			{
				mIndex = 0;
				mActive = loop;
			}
			if (mActive) NGUITools.Peek<UISprite>(gameObject).spriteName = frames[mIndex];
		}
	}

	public void Play() { mActive = true; }

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		List<string> frames = Frames();
		if (frames.Count > 0) NGUITools.Peek<UISprite>(gameObject).spriteName = frames[0];
	}
}
