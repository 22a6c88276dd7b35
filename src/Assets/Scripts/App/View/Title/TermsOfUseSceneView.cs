using App.Localize;
using UnityEngine;
using App.Common;
using App.Define;
using App.Manager;
using App.Util;
using App.View.Common;
using UniRx;
using App.View.Window;

namespace App.View.Title
{
    /// <summary>
    /// 利用規約同意Scene
    /// </summary>
	internal sealed class TermsOfUseSceneView : MonsumSceneViewBase
	{
		//=====================================================
		// 静的メンバ
		//-----------------------------------------------------


		//=====================================================
		// 定数
		//-----------------------------------------------------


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

		/// <summary>肯定ボタンタップ時処理</summary>
		public System.Action OnClickBtnPositive { get; set; }

		/// <summary>否定ボタンタップ時処理</summary>
		public System.Action OnClickBtnNegative { get; set; }


		//=====================================================
		// メソッド
		//-----------------------------------------------------

		/// <see cref="MonsumSceneViewBase.OnEnableChanged"/>
		public override void OnEnableChanged(bool enable)
		{
			if (!enable)
			{
				return;
			}

			// 利用規約ボタンタップ時処理
			this.InitButton(Controls.BtnTermsOfUse, () =>
				{
					#if UNITY_EDITOR
					Debug.Log("利用規約:タップした");
					#endif

                    PopupManager.Instance.ShowWeb(LocalizationKey.terms_of_use, string.Format("{0}?times={1}", "http://www.game.example/webview/agreement.html", DateTimeUtil.UnixNow));
				});

			// プライバシーポリシーボタンタップ時処理
			this.InitButton(Controls.BtnPrivacyPolicy, () =>
				{
					#if UNITY_EDITOR
					Debug.Log("プライバシーポリシー:タップした");
					#endif

                    PopupManager.Instance.ShowWeb(LocalizationKey.privacy_policy, string.Format("{0}?times={1}", "http://www.game.example/webview/privacypolicy.html", DateTimeUtil.UnixNow));
				});

			// 否定ボタンタップ時処理
			this.InitButton(Controls.BtnNegative, () =>
				{
					#if UNITY_EDITOR
					Debug.Log("否定:タップした");
					#endif

					this.OnClickBtnNegative();
				});

			// 肯定ボタンタップ時処理
			this.GetChildComponent<UIButton>(Controls.BtnPositive).OnClickAsObservableWithRepeatCommonChain(this, 0.05f, 1)
				.Subscribe(x => {
                #if UNITY_EDITOR
                    Debug.Log("肯定:タップした");
				#endif
				
                    var reachability = Application.internetReachability;
					switch (reachability)
					{
					case NetworkReachability.NotReachable:
                        PopupManager.Instance.Show(LocalizationKey.connection_error, LocalizationKey.connection_error_sub, new PopupButtonInfo{ButtonBgType = PopupButtonBgType.BtnPositive, TitleKey = LocalizationKey.btn_ok, OnClick = () =>
									{
                                        PopupManager.Instance.Close();
									}});
						break;

					default:
						this.OnClickBtnPositive();
						break;
					}
				}).AddTo(this);
		}

		/// <summary>ボタン初期化処理</summary>
		private void InitButton(Controls control, System.Action onClick)
		{
			this.GetChildComponent<UIButton>(control).OnClickAsObservableWithRepeatCommonChain(this, 0.05f, 1)
			.Subscribe(x => {
				onClick();
			}).AddTo(this);
		}


		//=====================================================
		// 列挙型
		//-----------------------------------------------------

		/// <summary>
		/// コントロール
		/// </summary>
		private enum Controls
		{
			[StringValue("Container/Window/BtnTermsOfUse")]
			BtnTermsOfUse,

			[StringValue("Container/Window/BtnPrivacyPolicy")]
			BtnPrivacyPolicy,

			[StringValue("Container/Window/BtnNegative")]
			BtnNegative,

			[StringValue("Container/Window/BtnPositive")]
			BtnPositive,
		}
	}
}
