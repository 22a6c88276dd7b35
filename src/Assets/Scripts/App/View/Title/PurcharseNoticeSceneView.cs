/*
 * Shows a notice screen after a purchase. Init first sends a conversion notification. It then
 * fades the view in using the TweenAlpha on the same object and waits two seconds. After that it
 * reveals the tap prompt and returns control through OnCompleteAction on the first tap.
 */
using App.Common;
using App.Define;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Title
{
    /// <summary>
    /// 購入済対応ストア復元Scene
    /// </summary>
	internal sealed class PurcharseNoticeSceneView : MonsumSceneViewBase
	{
		//=====================================================
		// 静的メンバ
		//-----------------------------------------------------

		//=====================================================
		// 定数
		//-----------------------------------------------------

		/// <summary>「ご利用ありがとう」テキストフェードイン時間</summary>
		private const int PurcharseNoticeFadeInDelaySec = 1;
		
		/// <summary>「TAP TO START」表示までの待ち時間</summary>
		private const int PurcharseWaitSec = 2;
		
		//=====================================================
		// メンバ
		//-----------------------------------------------------


		//=====================================================
		// プロパティ
		//-----------------------------------------------------

		/// <see cref="MonsumSceneViewBase.ShowHeader"/>
		public override bool ShowHeader { get { return false; } }

		/// <see cref="MonsumSceneViewBase.ShowFooter"/>
		public override bool ShowFooter { get { return false; } }

		/// <summary>Scene処理が終わった時に呼ばれる処理</summary>
		public System.Action OnCompleteAction { get; set; }


		//=====================================================
		// メソッド
		//-----------------------------------------------------

		/// <see cref="MonsumViewBase.Init"/>
		public override void Init()
		{
            // 広告Conversion通知
            FoxUtil.SendConversion();

			var tweenAlpha = this.GetComponent<TweenAlpha>();
            // The tween's own delay is set from the int constant, so the fade begins one second
            // after Play is called.
            tweenAlpha.delay = PurcharseNoticeFadeInDelaySec;
			iTweenWrapper.Play(tweenAlpha, false, () =>
				{
					// The timer starts only in the tween-finished callback. The prompt therefore
					// appears after the 1 s delay, plus the fade duration, plus 2 s.
					Observable.Timer(System.TimeSpan.FromSeconds(PurcharseWaitSec))
					.Subscribe(_ =>
						{
			                this.FindChildGO(Controls.TapToScreen).SetActive(true);
			
			                // タップ時処理
			                var button = this.GetChildComponent<UIButton>(Controls.TouchScreen);
			                // FirstOrDefault takes only the first tap, so OnCompleteAction runs at
			                // most once. TakeUntilDisable drops the subscription if the view is
			                // disabled before any tap.
			                button.OnClickAsObservable(0.05f).FirstOrDefault().TakeUntilDisable(this).Subscribe(x => {
			                        SoundManager.Instance.PlaySe(SEType.S0002Button);
			                        // OnCompleteAction is invoked without a null check, so the
			                        // owner must assign it before the prompt can be tapped.
			                        OnCompleteAction();
			                    });
						});

				});
		}

		//=====================================================
		// 列挙型
		//-----------------------------------------------------

		/// <summary>
		/// コントロール
		/// </summary>
		private enum Controls
		{
			/// <summary>
			/// Each StringValue is the child path that FindChildGO and GetChildComponent look up.
			/// </summary>
			[StringValue("TouchScreen")]
			TouchScreen,
			[StringValue("TapToScreen")]
			TapToScreen,
		}
	}
}
