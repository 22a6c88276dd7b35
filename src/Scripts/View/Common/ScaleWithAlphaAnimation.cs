/*
 * Loops the object's scale and widget alpha between their base values and _toScale and _toAlpha
 * times those values. Update drives it while it is playing, and Stop puts both back to the base.
 */
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// 拡大しながら薄くなり、また戻るのを繰り返すアニメーション.
    /// </summary>
    public class ScaleWithAlphaAnimation : MonoBehaviour
    {
        [SerializeField]
        private float _duration = 0.8f;

        [SerializeField]
        private float _toScale = 1.2f;

        [SerializeField]
        private float _toAlpha = 0.4f;

        private bool _playing;
        private float _elapsed;
        private Vector3 _baseScale;
        private float _baseAlpha = 1f;

        public void Play()
        {
            // The base values are captured only when starting from rest, so calling Play again
            // mid-cycle restarts the cycle without taking the enlarged scale or faded alpha as the
            // new base.
            if (!this._playing)
            {
                this._baseScale = this.transform.localScale;
                var widget = this.GetComponent<UIWidget>();
                this._baseAlpha = widget != null ? widget.alpha : 1f;
            }
            this._playing = true;
            this._elapsed = 0f;
        }

        public void Stop()
        {
            if (!this._playing) { return; }
            this._playing = false;
            // A t of 0 restores exactly the captured scale and alpha.
            this.Apply(0f);
        }

        private void Update()
        {
            if (!this._playing) { return; }
            this._elapsed += Time.deltaTime;
            // PingPong makes t rise from 0 to 1 over _duration and fall back over the next, e.g.
            // with 0.8 s at 1.2 s elapsed t is 0.5, giving 1.1 times the scale and 0.7 times the
            // alpha.
            this.Apply(Mathf.PingPong(this._elapsed / this._duration, 1f));
        }

        private void Apply(float t)
        {
            this.transform.localScale = this._baseScale * Mathf.Lerp(1f, this._toScale, t);
            var widget = this.GetComponent<UIWidget>();
            if (widget != null) { widget.alpha = this._baseAlpha * Mathf.Lerp(1f, this._toAlpha, t); }
        }
    }
}
