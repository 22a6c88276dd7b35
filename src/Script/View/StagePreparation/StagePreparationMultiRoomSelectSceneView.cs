/*
 * Shows a multiplayer room-search screen that lists lobby rooms and lets the player pick one. Init
 * caches the scroll view, table, empty-room label and scroll bar, which the RoomInfos setter and
 * ResetRoomRows later use, so Init has to run before either of them. Callers supply delegates for
 * going back, reloading the lobby list and clicking a room or a character. The view calls these
 * from its buttons and its row instances and does no loading itself. The header news and
 * charge-stone buttons are disabled before fade-in and restored after fade-out.
 */
using System;
using System.Linq;
using App.Localize;
using App.Scene.Common;
using App.View.Common;
using App.View.Control;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace App.View.StagePreparation
{
    /// <summary>
    /// 选择房间窗口类
    /// </summary>
    internal sealed class StagePreparationMultiRoomSelectSceneView : MonsumSceneViewBase
    {
        #region 枚举(Enum)

        /// <summary>
        /// Each StringValue is the child path that GetChildComponent and FindChildGO look up; Table
        /// sits under Scroll.
        /// </summary>
        private enum Controls
        {
            [StringValue("BtnSearch")] BtnSearch,
            [StringValue("BtnCancel")] BtnCancel,
            [StringValue("LabelRoomEmpty")] LabelRoomEmpty,
            [StringValue("Scroll")] Scroll,
            [StringValue("Scroll/Table")] Table,
            [StringValue("ScrollBarVertical")] ScrollBar,
        }

        #endregion

        #region 变量(Variable)

        /// <summary>
        /// 点击取消
        /// </summary>
        private Action _onClickCancel;

        /// <summary>
        /// 滚动控件
        /// </summary>
        private UIScrollView uiScroll;

        /// <summary>
        /// 列表控件
        /// </summary>
        private UITable uiTable;

        /// <summary>
        /// 房间空提示
        /// </summary>
        private UILabel roomEmptyLabel;

        /// <summary>
        /// 滚动条
        /// </summary>
        private GameObject scrollBarGO;

        #endregion

        #region 构造函数(Constructor)

        /// <summary>
        /// 构造函数
        /// </summary>
        public StagePreparationMultiRoomSelectSceneView()
        {
        }

        #endregion

        #region 属性(Property)

        /// <summary>
        /// 标题
        /// </summary>
        public override string HeaderTitle
        {
            get { return MonsumLocalization.Get(LocalizationKey.multi_play_title_room_search); }
        }

        /// <summary>
        /// 显示页脚
        /// </summary>
        public override bool ShowFooter
        {
            get { return false; }
        }

        /// <summary>
        /// 点击取消时
        /// </summary>
        internal Action OnClickBack
        {
            private get { return _onClickCancel; }
            // The same delegate is also stored as SpecifiedBackAction, so the base view's back
            // action and the Cancel button run the same code.
            set { SpecifiedBackAction = _onClickCancel = value; }
        }

        /// <summary>
        /// 刷新房间显示
        /// </summary>
        internal Action LoadLobbyList
        {
            private get;
            set;
        }

        /// <summary>
        /// 点击房间时
        /// </summary>
        internal Action<string> OnClickRoom
        {
            private get;
            set;
        }

        /// <summary>
        /// 点击房间时角色事件
        /// </summary>
        internal Action<App.Api.DomainModel.UserCharacterInfo> OnClickCharacter
        {
            private get;
            set;
        }

        /// <summary>
        /// 房间信息set方法
        /// </summary>
        internal RoomInfo[] RoomInfos
        {
            set
            {
                // Returns early when the view compares equal to null, leaving the cached controls
                // untouched.
                if (this == null)
                {
                    return;
                }

                // Old rows are destroyed before either branch runs, so a new result always
                // replaces the previous list rather than adding to it.
                NGUITools.DestroyChildren(uiTable.transform);

                if (value.IsEmpty())
                {
                    scrollBarGO.SetActive(false);
                    roomEmptyLabel.gameObject.SetActive(true);
                    // 制限ルームの場合には異なる文言を表示する
                    if (MultiPlayController.Instance.IsRestriction)
                    {
                        roomEmptyLabel.text =
                            MonsumLocalization.Get(LocalizationKey.multi_play_lobby_message_secret_room_empty);
                    }
                    else
                    {
                        roomEmptyLabel.text =
                            MonsumLocalization.Get(LocalizationKey.multi_play_lobby_message_free_room_empty);
                    }
                }
                else
                {
                    scrollBarGO.SetActive(true);
                    roomEmptyLabel.gameObject.SetActive(false);
                    // Shuffle is given Math.Min(value.Length, 10): 25 rooms pass 10 and 4 rooms
                    // pass 4. The number of rows built follows the list it returns.
                    var lst = value.Shuffle(Math.Min(value.Length, 10));
                    lst.ForEach(x =>
                    {
                        // The room model comes from the custom properties, then its name, capacity
                        // and player count are overwritten from the RoomInfo fields.
                        var room = MultiRoomInfo.ToObject(x.customProperties);
                        room.RoomName = x.name;
                        room.MaxPlayers = x.maxPlayers;
                        room.PlayerCount = x.playerCount;
                        // Each row receives the click delegates held at this moment, so
                        // reassigning OnClickRoom or OnClickCharacter later does not change rows
                        // that already exist.
                        StagePreparationMultiRoomRowView.CreateInstance(uiTable.gameObject, room, OnClickRoom,
                            OnClickCharacter);
                    });
                    // The new rows are laid out before ResetPosition, so the scroll view resets
                    // against the new content size.
                    uiTable.Reposition();
                    uiScroll.ResetPosition();
                }
            }
        }

        /// <summary>
        /// 已加载完房间数据
        /// </summary>
        internal bool IsRoomLoaded { get; set; }

        #endregion

        #region 方法(Public method)

        /// <summary>
        /// Init
        /// </summary>
        public override void Init()
        {
            // RoomInfos and ResetRoomRows read these fields, so they depend on this call having
            // run first.
            uiScroll = this.GetChildComponent<UIScrollView>(Controls.Scroll);
            uiTable = this.GetChildComponent<UITable>(Controls.Table);
            roomEmptyLabel = this.GetChildComponent<UILabel>(Controls.LabelRoomEmpty);
            scrollBarGO = this.FindChildGO(Controls.ScrollBar);
        }

        /// <summary>
        /// FadeIn开始前初始化
        /// </summary>
        public override void BeforeFadeIn()
        {
            // Touch is turned off here. On a first load AfterFadeIn does not turn it back on.
            TouchEnabled = false;
            GlobalMenuController.Instance.HeaderNewsButtonEnabled = false;
            GlobalMenuController.Instance.IsDisableBtnChargeStone = true;
        }

        /// <summary>
        /// FadeIn后加载房间数据
        /// </summary>
        public override void AfterFadeIn()
        {
            // Only the first fade-in requests the lobby list; later fade-ins reuse the rows
            // already shown and just re-enable touch. LoadLobbyList must be set before this runs,
            // or invoking it throws.
            if (!IsRoomLoaded)
            {
                LoadLobbyList();
                IsRoomLoaded = true;
            }
            else
            {
                TouchEnabled = true;
            }

            // Runs after every fade-in. AddTo ties the subscriptions to this view's lifetime.
            InitButton();
        }

        /// <summary>
        /// Undoes the two global menu settings made in BeforeFadeIn.
        /// </summary>
        public override void AfterFadeOut()
        {
            GlobalMenuController.Instance.HeaderNewsButtonEnabled = true;
            GlobalMenuController.Instance.IsDisableBtnChargeStone = false;
        }

        /// <summary>
        /// 重置房间行
        /// </summary>
        internal void ResetRoomRows()
        {
            // Unlike the empty-result branch of RoomInfos, this also hides the empty-room label,
            // so neither rows nor the message are shown.
            NGUITools.DestroyChildren(uiTable.transform);
            roomEmptyLabel.gameObject.SetActive(false);
            scrollBarGO.SetActive(false);
        }

        #endregion

        #region 方法(Private method)

        #region Button

        /// <summary>
        /// 初始化Button
        /// </summary>
        private void InitButton()
        {
            // The lambdas read OnClickBack and LoadLobbyList when clicked, so they use whatever
            // delegates are set at that moment.
            this.GetChildComponent<MonsumButton>(Controls.BtnCancel).OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => OnClickBack()).AddTo(this);

            this.GetChildComponent<MonsumButton>(Controls.BtnSearch).OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => LoadLobbyList()).AddTo(this);
        }

        #endregion

        #endregion
    }
}
