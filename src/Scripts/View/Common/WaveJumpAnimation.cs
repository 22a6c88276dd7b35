/*
 * On enable, collects the active children and a rest position for each (its current x, with y and
 * z at zero), and starts playback if autoPlay is set. Play gives child i a one-shot delay of
 * (i+1)*0.1 s, then runs a three-stage tween, so the children jump one after another like a wave.
 * When the last child's tween ends, the playing flag is cleared. If looping, the children are
 * reset after 0.8 s and Play starts again. Disabling the component cancels pending timers through
 * TakeUntilDisable and clears the playing flag.
 */
using System.Linq;
using App.Common;
using UniRx;
using UnityEngine;

namespace App.View.Common
{
	/// <summary>
	/// 子オブジェクトを順番に波のようにジャンプさせるアニメーションです。
	/// </summary>
	internal sealed class WaveJumpAnimation : MonoBehaviour
	{
		/// <summary>コンストラクタ</summary>
		public WaveJumpAnimation()
		{
		}

		/// <summary> アニメーションの半分の時間 </summary>
		private const float HalfAnimationTime = 0.1f;

		/// <summary> アニメーションのオーバー時間 </summary>
		private const float OverAnimationTime = 0.05f;

		/// <summary> アニメーションの待機時間 </summary>
		private const float WaitTime         = 0.8f;

		/// <summary> アニメーション移動量 </summary>
		[SerializeField]
		private Vector3 MoveDiff = new Vector3(0, 30, 0);

		/// <summary> アニメーションオーバー時の移動量 </summary>
		[SerializeField]
		private Vector3 MoveOver = new Vector3(0, 15, 0);

		/// <summary> ループ再生する </summary>
		[SerializeField]
		private bool isLoop = true;

		/// <summary> コンポーネントアタッチ後自分自身を再生させる </summary>
		[SerializeField]
		private bool autoPlay;

		/// <summary> 再生中 </summary>
		bool _isPlaying;

		void OnEnable()
		{
			// Both this and ChildPositions are deferred LINQ queries, so each Count,
			// ForEachWithIndex or ElementAt re-runs them against the children and positions as
			// they are at that moment.
			Children =
				this
					.GetChilds()
					.Where(x => x.activeSelf);

			// 子オブジェクトの初期ポジション
			ChildPositions =
				Children
					.Select(x => new Vector3(x.transform.localPosition.x, 0, 0));

			if (autoPlay)
			{
				Play(isLoop);
			}
		}

		void OnDisable()
		{
			_isPlaying = false;
		}

		public System.Collections.Generic.IEnumerable<GameObject> Children {get; set;}

		public System.Collections.Generic.IEnumerable<Vector3> ChildPositions {get; set;}

		public void Play(bool loop = true)
		{
			// A second Play while a wave is still running is ignored, so timers are not stacked.
			if (_isPlaying)
				return;

			_isPlaying = true;

			// Each child gets its own Interval subscription, which disposes itself on the first
			// tick so it acts as a one-shot timer; for example the third child (i = 2) starts
			// after 0.3 s.
			var streams = new System.IDisposable[Children.Count()];
			Children
				.ForEachWithIndex((x, i) =>
				{
					streams[i] =
						UniRx.Observable
							.Interval(System.TimeSpan.FromSeconds(HalfAnimationTime * (i + 1)))
							.TakeUntilDisable(this)
							.Subscribe(y =>
							{
								streams[i].Dispose();
								TweenProcess(x, () =>
								{
									// Only the last child's completion ends the cycle; every
									// child's tween has the same total length of 0.25 s, so with
									// staggered starts the last one finishes last.
									if (i + 1 == Children.Count())
									{
										_isPlaying = false;
										if (loop)
										{
											// Declared as null first so the lambda can capture it
											// and dispose it after the single 0.8 s tick.
											System.IDisposable waitStream = null;
											waitStream =
												UniRx.Observable
													.Interval(System.TimeSpan.FromSeconds(WaitTime))
													.TakeUntilDisable(this)
													.Subscribe(_ =>
													{
														waitStream.Dispose();
														ResetChildPositions();
														Play(loop);
													})
													.AddTo(this);
										}
									}
								});
							})
							.AddTo(this);
				});
		}

		/// <summary>
		/// Chains three tweens: up by MoveDiff in 0.1 s, down by MoveDiff plus MoveOver in 0.1 s,
		/// then up by MoveOver in 0.05 s, for a net move of zero (with the defaults y goes 0 → 30 →
		/// -15 → 0); loopAction runs after the last stage.
		/// </summary>
		void TweenProcess(GameObject go, System.Action loopAction)
		{
			// 開始→頂点
			iTweenWrapper.iTweenValueTo(
				go,
				go.transform.localPosition,
				go.transform.localPosition + MoveDiff,
				HalfAnimationTime,
				x =>
					go.transform.localPosition = (Vector3)x,
				null,
				args =>
				{
					// オーバー値移動
					iTweenWrapper.iTweenValueTo(
						go,
						go.transform.localPosition,
						go.transform.localPosition - MoveDiff - MoveOver,
						HalfAnimationTime,
						y =>
							go.transform.localPosition = (Vector3)y,
						null,
						args2 =>
						{
							// オーバー→終点
							iTweenWrapper.iTweenValueTo(
								go,
								go.transform.localPosition,
								go.transform.localPosition + MoveOver,
								OverAnimationTime,
								z =>
									go.transform.localPosition = (Vector3)z,
								null,
								v =>
									loopAction.Invoke());
						});
				});
		}

		/// <summary>
		/// Matches positions to children by index, so it relies on Children and ChildPositions
		/// listing the same children in the same order.
		/// </summary>
		private void ResetChildPositions()
		{
			Children.ForEachWithIndex((x, i) => { x.transform.localPosition = ChildPositions.ElementAt(i); });
		}
	}
}
