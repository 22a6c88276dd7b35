/*
 * Scene view listing the support users, with a friend count and an OK button. Assigning
 * SupportUserInfos rebuilds one SupportUserRowView per user and routes each row's request and icon
 * clicks to this view's handlers. SetRequested later finds a row by its info and marks it as
 * requested. The scene header and footer are hidden.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.Define;
using App.Scene;
using App.View.Common;
using App.Localize;
using App.Define.Resource;

namespace App.View.BattleResult
{
    /// <summary>
    /// 助太刀ユーザ一覧画面ビュー
    /// </summary>
    public sealed class SupportUserListSceneView : MonsumSceneViewBase
    {
        private enum Controls
        {
            [StringValue("Container/Table")]
            Table,

            [StringValue("Container/LabelFriendNum")]
            LabelFriendNum,

            [StringValue("Container/BtnOk")]
            BtnOk,
        }

        #region Field
        /// <summary>
        /// Rows in the order of the last assigned array; SetRequested searches this list.
        /// </summary>
        private List<SupportUserRowView> rowViewList = new List<SupportUserRowView>();
        #endregion

        #region Properties
        public override bool ShowHeader
        {
            get
            {
                return false;
            }
        }

        public override bool ShowFooter
        {
            get
            {
                return false;
            }
        }

        public override bool NeedRelayout
        {
            get
            {
                return true;       // 固定サイズの予定なので常に再レイアウト
            }
        }

        /// <summary>
        /// 助太刀ユーザ情報
        /// </summary>
        public SupportUserInfo[] SupportUserInfos
        {
            set
            {
                // Old rows are destroyed and the list is cleared first, so a new assignment
                // replaces the rows instead of appending to them.
                var table = this.FindChildGO(Controls.Table);
                NGUITools.DestroyChildren(table.transform);

                rowViewList.Clear();

                value.ForEach((x) =>
                {
                    var row = SupportUserRowView.CreateInstance(table);
                    row.SupportUserInfo = x;
                    // These lambdas read this view's handler properties at click time, so the
                    // handlers may be assigned after the rows are built but must be set before a
                    // click.
                    row.OnClickCharacterIcon = () => OnClickCharacterIcon(x.support_character);
                    row.OnClickRequest = () => OnClickRequest(x);
                    rowViewList.Add(row);
                });
            }
        }

        /// <summary>
            /// 申請ボタン押下時のイベント
            /// </summary>
        public Action<SupportUserInfo> OnClickRequest { get; set; }

        /// <summary>
        /// キャラアイコンタップ時のイベント
        /// </summary>
        public Action<SupportCharacterInfo> OnClickCharacterIcon { get; set; }

        /// <summary>
        /// OKボタン押下時のイベント
        /// </summary>
        public Action OnOkClick { get; set; }
        #endregion

        #region Public method
        /// <summary>
        /// フレンド数[現在数/最大数]を設定する
        /// </summary>
        /// <param name="max">最大数</param>
        /// <param name="current">現在数</param>
        public void SetFriendNum(int max, int current)
        {
            // Written as current over max; current 12 and max 50 show "12/50".
            this.GetChildComponent<UILabel>(Controls.LabelFriendNum).text = string.Format("{0}/{1}", current, max);
        }

        public override void OnEnableChanged(bool enable)
        {
            if (enable)
            {
                // Subscribes the OK button each time the view is enabled; TakeUntilDisable ends
                // the subscription on disable, so enabling again does not stack handlers.
                this.GetChildComponent<UIButton>(Controls.BtnOk).OnClickAsObservable(0.05)
                    .TakeUntilDisable(this)
                    .Subscribe((_) => OnOkClick())
                    .AddTo(this);
            }
        }

        public void SetRequested(SupportUserInfo supportUserInfo)
        {
            // Matches with ==, so the argument should be an element of the array given to
            // SupportUserInfos; First throws InvalidOperationException when no row matches.
            var rowView = rowViewList.First((x) => x.SupportUserInfo == supportUserInfo);
            rowView.SetRequested();
        }
        #endregion
    }
}
