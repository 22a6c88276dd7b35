/*
 * Fades a widget's alpha as a coroutine wait. Unity reads keepWaiting each frame while a coroutine
 * yields this object. Each read sets the alpha for the time elapsed since construction.
 */
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// ウィジェットのアルファを変化させ、終わるまでコルーチンを待たせる.
    /// </summary>
    public sealed class TweenAlphaCoroutines : CustomYieldInstruction
    {
        private readonly UIWidget widget;
        private readonly float from;
        private readonly float to;
        private readonly float duration;
        private readonly float startTime;

        public TweenAlphaCoroutines(UIWidget widget, float from, float to, float duration)
        {
            this.widget = widget;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.startTime = Time.time;
            // The start value is applied at once, before the first frame's check.
            this.widget.alpha = from;
        }

        public override bool keepWaiting
        {
            get
            {
                // A zero or negative duration jumps to the end and stops waiting on the first
                // read; otherwise, e.g. 0 to 1 over 0.5 s gives 0.5 after 0.25 s.
                var t = this.duration <= 0f ? 1f : Mathf.Clamp01((Time.time - this.startTime) / this.duration);
                this.widget.alpha = Mathf.Lerp(this.from, this.to, t);
                return t < 1f;
            }
        }
    }
}
