// Stands in for NGUI's UIScrollView, UIDragScrollView, UIProgressBar, UISlider and UIInput.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// There is no momentum, spring or bounds here: content can be dragged past its edges and stops on
/// release. NGUI's scroll view keeps it within the panel when restrictWithinPanel is on.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public static List<UIScrollView> list = new List<UIScrollView>();

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;
	public Vector3 currentMomentum = Vector3.zero;
	UICenterOnChild mCenter;

	public UICenterOnChild centerOnChild { get { return mCenter; } set { mCenter = value; } }

	bool mStartKept;
	Vector3 mStartPos;
	Vector2 mStartOffset;
	bool mPressed, mDragStarted, mSettling;

	public UIPanel panel
	{
		get
		{
			UIPanel p = NGUITools.Peek<UIPanel>(gameObject);
			return p != null ? p : gameObject.AddComponent<UIPanel>();
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
		KeepStart();
	}

	protected virtual void OnDisable() { list.Remove(this); }

	void KeepStart()
	{
		if (mStartKept) return;
		mStartKept = true;
		mStartPos = transform.localPosition;
		mStartOffset = panel.clipOffset;
	}

	// Back to where the content started.
	public void ResetPosition()
	{
		KeepStart();
		UIPanel p = panel;
		transform.localPosition = mStartPos;
		p.clipOffset = mStartOffset;
		currentMomentum = Vector3.zero;
	}

	public virtual void MoveRelative(Vector3 relative)
	{
		KeepStart();
		transform.localPosition += relative;
		UIPanel p = panel;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}

	// The touch goes down (true) or up (false) on the scroll view.
	public void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			mSettling = false;
			currentMomentum = Vector3.zero;
			return;
		}
		if (!mPressed) return;
		mPressed = false;
		if (!mDragStarted) return;
		mDragStarted = false;
		if (onDragFinished != null) onDragFinished();
		if (centerOnChild != null) centerOnChild.Recenter();
		mSettling = true;
	}

	// The touch moves by delta (in the scroll view's local units) while pressed.
	public void Drag(Vector2 delta)
	{
		if (!mPressed) Press(true);
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 move = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		currentMomentum = move;
		MoveRelative(move);
	}

	// After a release the content settles in the next frame: no glide, then it has stopped.
	protected virtual void LateUpdate()
	{
		if (!mSettling) return;
		mSettling = false;
		if (currentMomentum != Vector3.zero && onMomentumMove != null) onMomentumMove();
		currentMomentum = Vector3.zero;
		if (onStoppedMoving != null) onStoppedMoving();
	}
}

public class UIDragScrollView : MonoBehaviour
{
	UIScrollView mScroll;

	public UIScrollView scrollView
	{
		get { return mScroll != null ? mScroll : (mScroll = NGUITools.FindInParents<UIScrollView>(gameObject)); }
		set { mScroll = value; }
	}

	protected virtual void OnPress(bool pressed)
	{
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag(delta);
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value || current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

/// <summary>
/// Empty here: NGUI's UISlider also moves the value when its background or thumb is pressed or
/// dragged.
/// </summary>
public class UISlider : UIProgressBar
{
}

/// <summary>
/// Unlike NGUI's UIInput, this stub takes no typing or selection; the text changes only through
/// value.
/// </summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	UILabel label
	{
		get
		{
			foreach (UILabel l in GetComponentsInChildren<UILabel>(true)) return l;
			return null;
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (v == mValue) return;
			mValue = v;
			UILabel l = label;
			if (l != null) l.text = v;
			if (current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}
