/*
 * Turns the OnClick, OnPress, OnDrag, OnDragOver and OnDragOut messages sent to its GameObject
 * into UniRx streams. Each stream's Subject is created lazily by its AsObservable method, and
 * every handler pushes only into subjects that exist. The handlers share isDown and dragOuted:
 * OnPress records the button state and starts a one-shot long-press timer, and every drag message
 * cancels that timer. The AsObservable calls also store timing parameters, so they must be made
 * before the events they configure arrive.
 */
using UnityEngine;
using UniRx.Triggers;
using System;
using UniRx;
using UniRx.InternalUtil;

public class ObservableNGUITrigger : ObservableTriggerBase {

    Subject<int> onClick;
    Subject<bool> onPress;
    Subject<Unit> onLongPress;
    Subject<Unit> onContinuedLongPress;
    Subject<Unit> onDragOver;
    Subject<Vector2> onDrag;
    Subject<Unit> onDragOut;
    Subject<bool> onPressAndDragOver;
    Subject<Unit> onRelease;

    /// <summary>
    /// Set by OnClickAsObservable; all subscribers share one subject, so the delay from the latest
    /// call applies to every click.
    /// </summary>
    double clickDelaySec;
    IDisposable clickDelayInterval;

    double longPressIntervalSec;
    IDisposable longPressInterval;

    int continuedLongPressRepeatStartFrame;
    int continuedLongPressRepeatIntervalFrame;
    IDisposable continuedLongPressSubscription;

    /// <summary>
    /// isDown mirrors the latest OnPress state; dragOuted, cleared on each press, stops a pending
    /// long press once the pointer leaves.
    /// </summary>
    bool isDown = false;
    bool dragOuted = false;
    int clickCount = 0;

    void OnClick()
    {
        // Clicks are ignored while the button is held and while a delay timer is pending: the
        // first click starts the timer and later clicks inside that window are dropped.
        if (onClick != null && !isDown)
        {
            if (clickDelayInterval != null)
            {
                return;
            }

            // The interval disposes itself on its first tick, acting as a one-shot timer. With a
            // 0.3 s delay, three clicks within 0.1 s emit once with count 1; a later click emits
            // 2, since the count resets only through ResetClickCount.
            clickDelayInterval = Observable.Interval(TimeSpan.FromSeconds(clickDelaySec)).Subscribe(_ => {
                ++clickCount;
                clickDelayInterval.Dispose();
                clickDelayInterval = null;
                onClick.OnNext(clickCount);
            }).AddTo(this);
        }
    }

    void OnPress(bool isDown)
    {
        // A long-press timer left from an earlier press is cancelled before the new state is
        // recorded.
        if (longPressInterval != null)
        {
            longPressInterval.Dispose();
        }

        this.isDown = isDown;

        if (onPress != null)
        {
            onPress.OnNext(isDown);
        }
        if (onPressAndDragOver != null)
        {
            onPressAndDragOver.OnNext(isDown);
        }
        if (!isDown && onRelease != null)
        {
            onRelease.OnNext(Unit.Default);
        }

        if (isDown)
        {
            dragOuted = false;

            // One-shot timer that also ends when the component is disabled; when it fires it emits
            // a long press only if the pointer never dragged out and is still down.
            longPressInterval = Observable.Interval(TimeSpan.FromSeconds(longPressIntervalSec)).First().TakeUntilDisable(this).Subscribe(_ => {
                longPressInterval.Dispose();

                if (!dragOuted && onLongPress != null)
                {
                    if (this.isDown)
                    {
                        onLongPress.OnNext(Unit.Default);
                    }
                }
            }).AddTo(this);
        }
        else
        {
            if (longPressInterval != null)
            {
                longPressInterval.Dispose();
            }
        }

        if (isDown && onContinuedLongPress != null)
        {
            onContinuedLongPress.OnNext(Unit.Default);

            // The first continued-press signal goes out at once on press; any earlier repeat
            // subscription is disposed so presses do not stack, and the Update-driven repeat is
            // throttled by frame count and ends when onRelease fires.
            if (continuedLongPressSubscription != null) continuedLongPressSubscription.Dispose();
            continuedLongPressSubscription = this.UpdateAsObservable().SkipUntil(Observable.DelayFrame(onContinuedLongPress, continuedLongPressRepeatStartFrame)).ThrottleFirstFrame(continuedLongPressRepeatIntervalFrame -1).TakeUntil(onRelease).RepeatUntilDestroy(this).Subscribe(_ =>
            {
                onContinuedLongPress.OnNext(Unit.Default);
            }).AddTo(this);
        }
    }

    void OnDragOver()
    {
        // Any drag movement cancels the pending long press.
        if (longPressInterval != null)
        {
            longPressInterval.Dispose();
        }
        if (onDragOver != null)
        {
            onDragOver.OnNext(Unit.Default);
        }

        if (onPressAndDragOver != null)
        {
            onPressAndDragOver.OnNext(true);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (longPressInterval != null)
        {
            longPressInterval.Dispose();
        }
        if (onDrag != null)
        {
            onDrag.OnNext(delta);
        }
    }

    void OnDragOut()
    {
        if (longPressInterval != null)
        {
            longPressInterval.Dispose();
        }

        // While true, a long-press timer callback declines to emit; the next press clears it.
        dragOuted = true;

        if (onDragOut != null)
        {
            onDragOut.OnNext(Unit.Default);
        }
        if (onPressAndDragOver != null)
        {
            onPressAndDragOver.OnNext(false);
        }
    }

    public void ResetClickCount()
    {
        this.clickCount = 0;
    }

    /// <summary>Called when clicked.</summary>
    public IObservable<int> OnClickAsObservable(double delaySec)
    {
        // Stores the click delay and returns the shared subject, creating it on first request.
        this.clickDelaySec = delaySec;
        return onClick ?? (onClick = new Subject<int>());
    }

    /// <summary>Called when press or release.</summary>
    public IObservable<bool> OnPressAsObservable()
    {
        return onPress ?? (onPress = new Subject<bool>());
    }

    /// <summary>Called when long pressed.</summary>
    public IObservable<Unit> OnLongPressAsObservable(double intervalSec)
    {
        this.longPressIntervalSec = intervalSec;
        return onLongPress ?? (onLongPress = new Subject<Unit>());
    }

    /// <summary>Called when long pressed.</summary>
    public IObservable<Unit> OnContinuedLongPressAsObservable(int repeatStartFrame, int repeatIntervalFrame)
    {
        this.continuedLongPressRepeatStartFrame = repeatStartFrame;
        this.continuedLongPressRepeatIntervalFrame = repeatIntervalFrame;
        // The continued-press repeat ends with TakeUntil(onRelease), so the release subject is
        // created here even if no one subscribes to release events.
        if (onRelease == null) onRelease = new Subject<Unit>();
        return onContinuedLongPress ?? (onContinuedLongPress = new Subject<Unit>());
    }

    //// <summary>Called when press and drag</summary>
    public IObservable<bool> OnPressAndDragOverAsObservable()
    {
        return onPressAndDragOver ?? (onPressAndDragOver = new Subject<bool>());
    }

    //// <summary>Called when drag start</summary>
    public IObservable<Unit> OnDragOverAsObservable()
    {
        return onDragOver ?? (onDragOver = new Subject<Unit>());
    }

    //// <summary>Called while dragging</summary>
    public IObservable<Vector2> OnDragAsObservable()
    {
        return onDrag ?? (onDrag = new Subject<Vector2>());
    }

    //// <summary>Called when dragged out</summary>
    public IObservable<Unit> OnDragOutAsObservable()
    {
        return onDragOut ?? (onDragOut = new Subject<Unit>());
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
        // Cancels a pending click timer so it cannot emit after destruction, and clears the field
        // so a later OnClick sees no pending timer.
        if (clickDelayInterval != null)
        {
            clickDelayInterval.Dispose();
            clickDelayInterval = null;
        }
    }
}
