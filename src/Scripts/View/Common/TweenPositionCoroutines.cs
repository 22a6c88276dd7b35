/*
 * Moves an object's local position between two points as a coroutine wait. Each time Unity reads
 * keepWaiting, the position is computed from the time elapsed since construction. The loop type
 * chooses how that time maps onto the path.
 */
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// オブジェクトのローカル位置を変化させ、終わるまでコルーチンを待たせる(ループ指定時は終わらない).
    /// </summary>
    public sealed class TweenPositionCoroutines : CustomYieldInstruction
    {
        private readonly Transform target;
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private readonly iTween.LoopType loopType;
        private readonly float startTime;

        public TweenPositionCoroutines(GameObject target, Vector3 from, Vector3 to, float duration, iTween.LoopType loopType = iTween.LoopType.none)
        {
            this.target = target.transform;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.loopType = loopType;
            this.startTime = Time.time;
            this.target.localPosition = from;
        }

        public override bool keepWaiting
        {
            get
            {
                var rate = this.duration <= 0f ? 1f : (Time.time - this.startTime) / this.duration;
                // Example with a 1 s duration at 1.25 s: loop gives t of 0.25, pingPong gives 0.75
                // on the way back, and none clamps to 1, which ends the wait.
                var t = this.loopType == iTween.LoopType.loop ? Mathf.Repeat(rate, 1f)
                    : this.loopType == iTween.LoopType.pingPong ? Mathf.PingPong(rate, 1f)
                    : Mathf.Clamp01(rate);
                this.target.localPosition = Vector3.Lerp(this.from, this.to, t);
                // Any loop type never stops waiting, so the yielding coroutine never moves past
                // this wait by itself.
                return this.loopType != iTween.LoopType.none || t < 1f;
            }
        }
    }
}
