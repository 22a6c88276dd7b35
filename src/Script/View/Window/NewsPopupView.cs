/*
 * A lazily created popup that persists across scenes. Its four buttons lead to gifts, news,
 * missions and friends, each with a badge. Callers push counts through the setters and
 * SetFriendOshiraseNum, and each of these redraws every badge via Refresh. ShowPopup activates the
 * popup, binds the caller's actions to the buttons and plays the opening scale tween. HidePopup,
 * or a tap on the blocker, plays the closing tween, deactivates the popup and then runs OnClose.
 */
using System;
using App.Data.Cache;
using App.Define;
using App.Define.Resource;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Window
{
	/// <summary>
	/// ヘッダーのお知らせボタンから開く、プレゼント・お知らせ・ミッション・フレンドへの入口.
	/// 各ボタンのバッジに未読の数を出す.
	/// </summary>
	public sealed class NewsPopupView : MonsumViewBase
	{
		/// <summary>
		/// Each StringValue holds a child path relative to this view. The Badge entries sit under
		/// their matching buttons.
		/// </summary>
		private enum Controls
		{
			[StringValue("TouchBlocker")]
			BlockerBackground,
			[StringValue("Container/Grid/BtnGift")]
			BtnGift,
			[StringValue("Container/Grid/BtnNews")]
			BtnNews,
			[StringValue("Container/Grid/BtnMission")]
			BtnMission,
			[StringValue("Container/Grid/BtnFriend")]
			BtnFriend,
			[StringValue("Container/Grid/BtnGift/Badge")]
			GiftBadge,
			[StringValue("Container/Grid/BtnNews/Badge")]
			NewsBadge,
			[StringValue("Container/Grid/BtnMission/Badge")]
			MissionBadge,
			[StringValue("Container/Grid/BtnFriend/Badge")]
			FriendBadge,
		}

		private static readonly string PrefabPath = PrefabDirectoryPath.ViewWindow.StringValue() + typeof(NewsPopupView).Name;
		private static NewsPopupView _instance;

		private long _oshiraseLastUpdateTime;
		private int _giftNum;
		private int _missionRewardRecievableCount;
		private int _friendOshiraseNum;

		/// <summary>
		/// The first access loads the prefab from Resources, keeps it across scene loads and hides
		/// it; later accesses return the same component.
		/// </summary>
		public static NewsPopupView Instance
		{
			get
			{
				if (_instance == null)
				{
					var go = Instantiate(Resources.Load<GameObject>(PrefabPath)) as GameObject;
					go.name = typeof(NewsPopupView).Name;
					DontDestroyOnLoad(go);
					_instance = go.GetComponent<NewsPopupView>();
					go.SetActive(false);
				}
				return _instance;
			}
		}

		protected override Layers LayerType
		{
			get { return Layers.Window; }
		}

		protected override int PanelDepth
		{
			get { return 150; }
		}

		/// <summary>開いた時</summary>
		internal Action OnShow { get; set; }

		/// <summary>閉じた時</summary>
		internal Action OnClose { get; set; }

		/// <summary>
		/// Setter only; it stores the time and redraws every badge immediately.
		/// </summary>
		internal long OshiraseLastUpdateTime
		{
			set { this._oshiraseLastUpdateTime = value; this.Refresh(); }
		}

		internal int GiftNum
		{
			set { this._giftNum = value; this.Refresh(); }
		}

		internal int MissionRewardRecievableCount
		{
			set { this._missionRewardRecievableCount = value; this.Refresh(); }
		}

		internal void SetFriendOshiraseNum(int requestNum, int approveNum)
		{
			// The friend badge shows requests plus approvals; for example, 2 and 3 show 5.
			this._friendOshiraseNum = requestNum + approveNum;
			this.Refresh();
		}

		/// <summary>
		/// 開く
		/// </summary>
		internal void ShowPopup(Action onClickGift, Action onClickNews, Action onClickMission, Action onClickFriend, Action onComplete = null)
		{
			this.gameObject.SetActive(true);
			// Badges are refreshed before the tween, so they are current when the popup appears.
			this.Refresh();
			this.OnButtonClick(Controls.BtnGift, onClickGift);
			this.OnButtonClick(Controls.BtnNews, onClickNews);
			this.OnButtonClick(Controls.BtnMission, onClickMission);
			this.OnButtonClick(Controls.BtnFriend, onClickFriend);
			// A tap on the blocker closes the popup with no completion callback.
			this.GetChildComponent<UIWidget>(Controls.BlockerBackground).OnClickAsObservableWithJustOnceCommonChain(this)
				.Subscribe(_ => this.HidePopup(null)).AddTo(this);

			if (this.OnShow != null) { this.OnShow(); }
			WindowTweenAnimation.GetTweenScale(this.UiContainerGO).Play(false, onComplete);
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		internal void HidePopup(Action onComplete)
		{
			// Order on close: deactivate, then OnClose, then the caller's onComplete.
			Action complete = () =>
			{
				this.gameObject.SetActive(false);
				if (this.OnClose != null) { this.OnClose(); }
				if (onComplete != null) { onComplete(); }
			};
			// If the popup is already inactive, the tween is skipped and completion runs at once,
			// so OnClose and onComplete still fire.
			if (this.gameObject.activeInHierarchy)
			{
				WindowTweenAnimation.GetTweenScale(this.UiContainerGO).Play(true, complete);
			}
			else
			{
				complete();
			}
		}

		private void OnButtonClick(Controls control, Action action)
		{
			this.GetChildComponent<UIButton>(control).OnClickAsObservableWithJustOnceCommonChain(this)
				.Subscribe(_ => action()).AddTo(this);
		}

		private void Refresh()
		{
			this.SetBadge(Controls.GiftBadge, this._giftNum);
			this.SetBadge(Controls.MissionBadge, this._missionRewardRecievableCount);
			this.SetBadge(Controls.FriendBadge, this._friendOshiraseNum);
			// The news badge shows no number; it is visible only when the latest news time is
			// later than the cached last-open time.
			this.FindChildGO(Controls.NewsBadge).SetActive(this._oshiraseLastUpdateTime > MonsumCache.OshiraseLastOpenTime);
		}

		private void SetBadge(Controls control, int count)
		{
			// A count of zero or less hides the badge, but the label text is still updated.
			this.FindChildGO(control).SetActive(count > 0);
			this.GetChildComponent<UILabel>(control).text = count.ToString();
		}
	}
}
