// Stands in for NGUI's tweens: UITweener, TweenAlpha, TweenPosition, TweenScale and UIPlayTween; they play over frames.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mDelayLeft;
	float mFactor;
	float mDirection = 1f;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	protected virtual void Update()
	{
		Step(ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
	}

	void Step(float dt)
	{
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
		}
		mFactor += duration > 0f ? mDirection * dt / duration : mDirection * 2f;
		if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		else if (style == Style.Loop && mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDirection = -mDirection;
		}
		if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
		else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
		else if (method == Method.EaseInOut) v = v - Mathf.Sin(2f * Mathf.PI * v) / (2f * Mathf.PI);
		// The eased value goes straight to OnUpdate, unlike NGUI's UITweener, which also passes it
		// through its animationCurve.
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	// Plays from the current factor toward the end (forward) or the start; the current value is applied at once.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Step(0f);
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		// The first tween of type T is reused whatever its group, and its onFinished list is kept.
		// NGUI's Begin reuses only a tween of group 0 and clears onFinished.
		T comp = NGUITools.Peek<T>(go);
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	// Begin for zero time lands on the end value at once.
	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.mFactor = 1f;
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = NGUITools.Peek<UIRect>(gameObject);
			if (mRect == null) foreach (UIRect r in GetComponentsInChildren<UIRect>(true)) { mRect = r; break; }
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : 1f; }
		set { if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp, duration);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Finish(comp, duration);
	}
}

public class UIPlayTween : MonoBehaviour
{
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	int mActive;

	// Plays this object's tweens of the group forward or back (an inactive object is activated first).
	public void Play(bool forward)
	{
		// Only tweens on this object are played, and an inactive object is always activated.
		// NGUI's UIPlayTween can also play tweens on a target object and its children, and it
		// activates according to its ifDisabledOnPlay setting.
		mActive = 0;
		foreach (UITweener tw in GetComponents<UITweener>())
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (!gameObject.activeInHierarchy) gameObject.SetActive(true);
			++mActive;
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
			tw.Play(forward);
		}
	}

	void OnTweenFinished()
	{
		if (--mActive == 0) EventDelegate.Execute(onFinished);
	}
}
