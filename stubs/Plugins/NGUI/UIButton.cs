// Stands in for NGUI's UIButtonColor, UIButton and EventDelegate: a button runs its onClick delegates on the OnClick message.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;
	public bool oneShot;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
		if (m == null) return false;
		m.Invoke(mTarget, null);
		return true;
	}

	bool Holds(Callback call) { return mCallback != null && mCallback.Equals(call); }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		EventDelegate found = list.Find(d => d != null && d.Holds(callback));
		if (found != null) return found;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	protected State mState = State.Normal;
	protected bool mInitDone;

	public State state { get { return mState; } set { SetState(value, false); } }

	protected virtual void OnInit() { mInitDone = true; }

	/// <summary>
	/// This stub only records the new state, unlike NGUI's UIButtonColor, which also tweens its
	/// target widget toward that state's color.
	/// </summary>
	public virtual void SetState(State state, bool immediate)
	{
		if (!mInitDone) OnInit();
		mState = state;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled && mState != State.Disabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	// A button counts as enabled while it is enabled and its collider (if it has one) takes touches.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = NGUITools.Peek<Collider>(gameObject);
			return col == null || col.enabled;
		}
		set
		{
			Collider col = NGUITools.Peek<Collider>(gameObject);
			if (col != null) col.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}
