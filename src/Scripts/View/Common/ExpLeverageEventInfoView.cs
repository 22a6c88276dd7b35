/*
 * Shows a small view for the beginner boost and the experience-up event: a title label plus either
 * the boost's rank text or a countdown to the event's end. Show instantiates the lazily cached
 * prefab under a parent, fills the label and state fields, and calls _Show. _Show either stacks
 * the two labels (multi-line) or alternates them every few seconds. The countdown runs only for
 * the event and only when the boost is not active; when it ends it stops the alternation and hides
 * both labels. isShowTitle and isStartCountdown are the state shared between these steps.
 */
using System;

using UniRx;
using UnityEngine;

using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Define.Resource;
using App.Localize;

namespace App.View.Common
{
	/// <summary>
	/// 経験値UP2倍キャンペーンと初心者ブーストの情報ビュー.
	/// </summary>
	public sealed class ExpLeverageEventInfoView : MonoBehaviour
	{
		/// <summary>
		/// 初心者ブーストとキャンペーンの情報交換時間.
		/// </summary>
		private const int SwitchTimeSeconds = 3;

		/// <summary>
		/// 2行表示時の間隔.
		/// </summary>
		private const int MutiLineMargin = 12;

		/// <summary>
		/// タイトルラベル.
		/// </summary>
		private UILabel uiLabelTitle;

		/// <summary>
		/// 残り時間ラベル.
		/// </summary>
		private UILabel uiLabelRemainTime;

		/// <summary>
		/// 初心者ブースト情報.
		/// </summary>
		private BeginnerBoostInfo beginnerBoost;

		/// <summary>
		/// 経験値UPイベント情報.
		/// </summary>
		private ExpLeverageEventInfo eventInfo;

		/// <summary>
		/// 2行表示するか.
		/// </summary>
		private bool isMultiLine;

		/// <summary>
		/// カウントダウン開始済みか.
		/// </summary>
		private bool isStartCountdown;

		/// <summary>
		/// カウントダウンタイマー.
		/// </summary>
		private CountDownTimer countDownTimer;

		/// <summary>
		/// タイトル表示中か.
		/// </summary>
		private bool isShowTitle;

		/// <summary>
		/// ラベル切り替えの購読.
		/// </summary>
		private IDisposable labelSwitchInterval;

		/// <summary>
		/// Prefabへのリソースパス.
		/// </summary>
		static readonly string PrefabPath = PrefabDirectoryPath.ViewCommon.StringValue() + typeof(ExpLeverageEventInfoView).Name;

		/// <summary>
		/// 初心者ブーストのPrefab.
		/// </summary>
		static GameObject _prefab = null;

		/// <summary>
		/// 初心者ブーストのPrefabを取得.
		/// </summary>
		private static GameObject Prefab {
			get {
				// The loaded prefab is kept in a static field, so Resources.Load is repeated only
				// until it returns a non-null prefab, and that prefab is then shared by every
				// instance.
				if (_prefab == null)
				{
					_prefab = Resources.Load<GameObject>(PrefabPath);
				}
				return _prefab;
			}
		}

		/// <summary>
		/// 初心者ブーストの情報ビューをアタッチする.
		/// </summary>
		/// <param name="parent">親.</param>
		/// <param name="force">trueは既存子を削除</param>
		/// <param name="isMultiLine">タイトルあり2行表示するか</param>
		internal static void Show(GameObject parent, bool force = false, bool isMultiLine = false)
		{
			if (force)
			{
				// With force, the parent's existing children are destroyed first, so repeated
				// calls do not stack views; without it, a new view is added next to any existing
				// ones.
				NGUITools.DestroyChildren(parent.transform);
			}
			var go = NGUITools.AddChildPosition(parent, Prefab, Vector3.zero);
			go.name = typeof(ExpLeverageEventInfoView).Name;
			var comp = go.GetComponent<ExpLeverageEventInfoView>();
			comp.uiLabelTitle = go.GetChildComponent<UILabel>(Controls.LabelTitle);
			comp.uiLabelRemainTime = go.GetChildComponent<UILabel>(Controls.LabelRemainTime);
			comp.isMultiLine = isMultiLine;
			// These snapshots decide whether anything is shown; the text branches in _Show read
			// MonsumCache directly instead.
			comp.beginnerBoost = MonsumCache.BeginnerBoost;
			comp.eventInfo = MonsumCache.ExpLeverageEventInfo;
			comp._Show();
		}

		/// <summary>
		/// 初心者ブーストの情報ビューをアタッチする.
		/// </summary>
		private void _Show()
		{
			// Both labels start hidden, so when neither the boost nor the event is active the view
			// stays empty.
			this.uiLabelTitle.gameObject.SetActive(false);
			this.uiLabelRemainTime.gameObject.SetActive(false);
			if (beginnerBoost.IsBeginnerBoostActive || eventInfo.IsActive)
            {
			    this.uiLabelTitle.gameObject.SetActive(true);
                
                isShowTitle = true;
                
				if (this.isMultiLine)
				{
                    // Places the remain-time label under the title: its top sits MutiLineMargin
                    // below the title and its bottom one label height further down. For example,
                    // with height 20 the offsets are -12 and -32, which keeps the label's height.
                    this.uiLabelRemainTime.topAnchor  .Set(this.uiLabelTitle.transform, 0, -ExpLeverageEventInfoView.MutiLineMargin);
                    this.uiLabelRemainTime.bottomAnchor.Set(this.uiLabelTitle.transform, 0, -ExpLeverageEventInfoView.MutiLineMargin-this.uiLabelRemainTime.height);
					this.uiLabelRemainTime.ResetAndUpdateAnchors();
					this.uiLabelRemainTime.gameObject.SetActive(true);
				}
                else
                {
                    // In single-line mode only the title is visible at first; every
                    // SwitchTimeSeconds the labels swap, so with 3 the title shows from 0 to 3 s
                    // and the remain time from 3 to 6 s. The subscription is stored so the
                    // countdown's end can stop it.
                    this.labelSwitchInterval = Observable.Interval(TimeSpan.FromSeconds(SwitchTimeSeconds))
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                            {
                                this.uiLabelTitle.gameObject.SetActive(!this.isShowTitle);
                                this.uiLabelRemainTime.gameObject.SetActive(this.isShowTitle);
                                this.isShowTitle = !this.isShowTitle;
                            }).AddTo(this);
                }

                // The boost takes priority: while it is active its rank text is shown and no
                // countdown starts, even if the event is also active.
                if (MonsumCache.BeginnerBoost.IsBeginnerBoostActive)
                {
				    this.uiLabelRemainTime.text = MonsumLocalization.GetWithFormat(
					    LocalizationKey.synthesis_exp_up_beginner_boost_remain_rank,
					    MonsumCache.BeginnerBoost.max_rank);
                }
                else if (MonsumCache.ExpLeverageEventInfo.IsActive)
                {
                    this.StartCountDown();
                }
            }
		}

		/// <summary>
		/// カウントダウンをスタート.
		/// </summary>
		private void StartCountDown()
		{
			// isStartCountdown stops a second countdown from starting on the same instance; the
			// timer is created once and then reused.
			if (!this.isStartCountdown && MonsumCache.ExpLeverageEventInfo.IsActive)
			{
				this.isStartCountdown = true;
					if (this.countDownTimer == null)
						this.countDownTimer = new CountDownTimer();

					this.countDownTimer.StartCountDown(
										this,
										MonsumCache.ExpLeverageEventInfo.EndTime,
										ticks =>
				    {
				        // Each tick replaces the text with the localized prefix followed by the
				        // formatted remaining time.
				        this.uiLabelRemainTime.text = MonsumLocalization.Get(LocalizationKey.synthesis_exp_up_remain_time_prefix) + MonsumLocalization.GetCountDownStr(ticks);
				    },
				    () =>
				    {
						// On finish the alternation is disposed first so it cannot show a label
						// again, and then both labels are hidden; the null check covers multi-line
						// mode, where no interval exists.
						if (this.labelSwitchInterval != null)
							this.labelSwitchInterval.Dispose();

						this.uiLabelTitle.gameObject.SetActive(false);
						this.uiLabelRemainTime.gameObject.SetActive(false);
				    });
			}
		}

		/// <summary>
		/// コントロール列挙体.
		/// </summary>
		private enum Controls
		{
			[StringValue("LabelTitle")]
			LabelTitle,

			[StringValue("LabelRemainTime")]
			LabelRemainTime,
		}
	}
}
