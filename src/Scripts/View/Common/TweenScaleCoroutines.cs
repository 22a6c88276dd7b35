/*
 * Scales an object's local scale from one vector to another as a coroutine wait. The start scale
 * is set on construction. Each keepWaiting read applies the scale for the elapsed time and stops
 * once a full duration has passed.
 */
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// オブジェクトの大きさを変化させ、終わるまでコルーチンを待たせる.
    /// </summary>
    public sealed class TweenScaleCoroutines : CustomYieldInstruction
    {
        private readonly Transform target;
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private readonly float startTime;

        public TweenScaleCoroutines(GameObject target, Vector3 from, Vector3 to, float duration)
        {
            this.target = target.transform;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.startTime = Time.time;
            this.target.localScale = from;
        }

        public override bool keepWaiting
        {
            get
            {
                // A zero or negative duration goes straight to the end scale; otherwise, e.g. zero
                // to one over 0.2 s gives half size after 0.1 s.
                var t = this.duration <= 0f ? 1f : Mathf.Clamp01((Time.time - this.startTime) / this.duration);
                this.target.localScale = Vector3.Lerp(this.from, this.to, t);
                return t < 1f;
            }
        }
    }
}
