/*
 * Counts down to a UTC end time on a UniRx interval, which defaults to one second. It reports the
 * remaining time once at start and then on each tick, and calls completed once after the end
 * passes. The subscription is bound to the given MonoBehaviour.
 */
using System;
using UnityEngine;
using UniRx;

namespace App.Common
{
    public sealed class CountDownTimer
    {
		private IDisposable timer;

		public bool IsCountDown {
			get {
				return timer != null;
			}
		}

        public void StartCountDown(MonoBehaviour m, DateTime endUnixTime, Action<TimeSpan> elapsed, Action completed, TimeSpan? interval = null)
        {
			elapsed(endUnixTime - DateTime.Now.ToUniversalTime());
			timer = Observable
				.Interval(interval == null ? DefaultInterval : interval.Value)
				.Subscribe(_ => {
					var now = DateTime.Now.ToUniversalTime();
					// Example: with the end 3 s away and 1 s ticks, it reports roughly 3, 2 and 1
					// s. It then stops and calls completed on the first tick after the end. An end
					// already past reports a negative span first.
					if( now <= endUnixTime ) {
                    	elapsed(endUnixTime - now);
					} else {
						StopCountDown();
						completed();
					}
				})
				.AddTo(m);
        }

        /// <summary>
        /// タイマー停止時に使ってください。
        /// </summary>
        public void StopCountDown()
        {
			if( timer != null ) {
				timer.Dispose();
				timer = null;
			}
        }

        static readonly TimeSpan DefaultInterval = TimeSpan.FromSeconds( 1.0 );
    }
}
