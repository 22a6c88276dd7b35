using System.Linq;
using App.View.Window;
using App.Common;
using App.Define;
using App.Localize;
using App.Manager;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Title
{
	internal sealed class TitleSceneView : MonsumSceneViewBase
	{
		/// <see cref="MonsumSceneViewBase.ShowHeader"/>
		public override bool ShowHeader { get { return false; } }

		/// <see cref="MonsumSceneViewBase.ShowFooter"/>
		public override bool ShowFooter { get { return false; } }

		/// <summary>「TAP TO START」処理</summary>
		public System.Action OnClickScreen { get; set; }

		/// <summary>バックアップ or 復元</summary>
		public System.Action OnClickBtnBackup { get; set; }

		/// <see cref="MonsumViewBase.Init"/>
		public override void Init()
		{
			SoundManager.Instance.PlayBgm(BGMType.B8000Opening, 0f, 0f, null);

			this.GetChildComponent<UILabel>(Controls.AppVersion).text = string.Format("Ver:{0}", App.Util.BundleVersionUtil.GetAppVersion());

			var searchNumberLabelControl = this.GetChildComponent<UILabel>(Controls.SearchNumber);
			if (App.Data.Cache.MonsumCache.IsRegistration)
			{
				// 登録完了
				searchNumberLabelControl.gameObject.SetActive(true);
				this.GetChildComponent<UILabel>(Controls.BtnBackupLabel).text = MonsumLocalization.Get(LocalizationKey.title_button_store);
				searchNumberLabelControl.text = string.Format("ID:{0}", App.Data.Cache.MonsumCache.UserData.search_number.ToStringWithDelimiter());
			}
			else
			{
				// 登録してない
				searchNumberLabelControl.gameObject.SetActive(false);
				this.GetChildComponent<UILabel>(Controls.BtnBackupLabel).text = MonsumLocalization.Get(LocalizationKey.title_button_restore);
			}
		}

		/// <see cref="MonsumSceneViewBase.OnEnableChanged"/>
		public override void OnEnableChanged(bool enable)
		{
			if (!enable)
			{
				return;
			}


		    // Cacheの削除
		    this.GetButton(Controls.BtnCacheDelete).OnClickAsObservable(0.05f)
		    .FirstOrDefault()
		    .RepeatUntilDestroy(this)
		    .TakeUntilDisable(this)
		    .Subscribe(_ =>
                    {
					    var popupManager = App.Manager.PopupManager.Instance;
						popupManager.ShowConfirm(LocalizationKey.confirm_title_delete_chache, LocalizationKey.confirm_message_delete_chache, new PopupButtonInfo
		                {
		                    TitleKey = LocalizationKey.btn_ok,
		                    OnClick = () =>
			                    {
			                        App.Data.Cache.MonsumCache.StaticData = null;
                                    App.Data.Cache.MonsumCache.StageInfoRunTimeData = null;
					                App.Data.Cache.MonsumCache.DeleteAllImageCache();
					                App.Data.Cache.MonsumCache.DeleteAssetBundleData();
						            popupManager.Close();
			                    }
		                }, new PopupButtonInfo
		                {
		                    TitleKey = LocalizationKey.btn_cancel,
		                    OnClick = () =>
		                        {
						            popupManager.Close();
		                        }
		                });
                    })
                .AddTo(this);

			// バックアップタップ時処理
			this.GetButton(Controls.BtnBackup).OnClickAsObservableWithRepeatCommonChain(this, 0.05f, 1)
				.Subscribe(_ => {
					#if UNITY_EDITOR
					Debug.Log("Logo:タップした");
					#endif

					this.OnClickBtnBackup();
				}).AddTo(this);


            Observable.EveryAfterUpdate()
                .First()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
				{
					// NOTE 普通に着ける制約だとNGUIのバグでエラーになることがあるので、手動でクリアする
					var bg = this.GetChildComponent<UIWidget>(Controls.TitleLogoAnimation);
					bg.ClearAnchors();
				})
				.AddTo(this);
		}

		public override void AfterFadeIn()
		{
			var titleLogoAnimation = this.FindChildGO(Controls.TitleLogoAnimation);
			titleLogoAnimation.GetComponent<App.Common.AnimatorFinishEventTrigger>().OnFinishAnimation += (v) =>
			{
				this.FindChildGO(Controls.TapToStart).SetActive(true);

				// TAP TO START画面タップ時処理
				this.GetChildComponent<UIWidget>(Controls.Container).OnClickAsObservable(0.05f).FirstOrDefault().TakeUntilDisable(this).Subscribe(x => {
					#if UNITY_EDITOR
					Debug.Log("Click:START");
					#endif

					SoundManager.Instance.PlaySe(SEType.S0002Button);
					this.OnClickScreen();
				}).AddTo(this);
			};
			titleLogoAnimation.SetActive(true);
		}

		private UIButton GetButton(System.Enum buttonEnum)
		{
			return this.GetChildComponent<UIButton>(buttonEnum.StringValue());
		}

		/// <summary>
		/// コントロール
		/// </summary>
		private enum Controls
		{
			[StringValue("Container")]
			Container,
			[StringValue("Container/TitleLogoAnimation")]
			TitleLogoAnimation,
			[StringValue("Container/TapToStart")]
			TapToStart,
            [StringValue("Container/BtnCacheDelete")]
            BtnCacheDelete,
			[StringValue("Container/BtnBackup")]
			BtnBackup,
			[StringValue("Container/BtnBackup/Label")]
			BtnBackupLabel,
			[StringValue("Container/AppVersion")]
			AppVersion,
			[StringValue("Container/UserSearchNumber")]
			SearchNumber,
		}
	}
}
