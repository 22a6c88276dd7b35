/*
 * Shows one row of the support user list: character icon, rank, friend mark, name, comment, friend
 * points and a friend request button. CreateInstance adds the cached prefab under a parent and
 * returns an empty row. The caller then assigns SupportUserInfo, which fills every part, along
 * with the two click handlers. While the row is enabled, the request button and the character icon
 * pass their clicks to those handlers, and SetRequested puts the row into its requested state.
 */
using System;

using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.Define.Resource;
using App.Localize;
using App.View.Common;
using App.View.Character.Common;

namespace App.View.BattleResult
{
    /// <summary>
    /// フレンド申請一覧行ビュー
    /// </summary>
    internal sealed class SupportUserRowView : MonoBehaviour
    {
        #region Constants
        /// <summary>
        /// Child paths under the row root; BtnRequest is used both as an object to show or hide and
        /// as the button that raises OnClickRequest.
        /// </summary>
        private enum Controls
        {
            [StringValue("Character")]
            Character,

            [StringValue("LabelRank")]
            LabelRank,

            [StringValue("FriendIcon")]
            FriendIcon,

            [StringValue("LabelName")]
            LabelName,

            [StringValue("BtnRequest")]
            BtnRequest,

            [StringValue("BtnRequest/Label")]
            LabelBtnRequest,

            [StringValue("LabelComment")]
            LabelComment,

            [StringValue("LabelGetFriendPoint")]
            LabelGetFriendPoint,
        }

        private static readonly string PrefabPath = ALBELOREnumEx.StringValue(PrefabDirectoryPath.ViewBattleResult) + typeof(SupportUserRowView).Name;

        /// <summary>
        /// Sprite names for the friend mark; the setter uses FriendIcon when friend_flag is true
        /// and NotFriendIcon otherwise.
        /// </summary>
        private const string FriendIcon = "ico_fri";
        private const string NotFriendIcon = "ico_adv";

        /// <summary>
        /// Shared by all rows; loaded from Resources on the first Prefab access and reused
        /// afterwards.
        /// </summary>
        private static GameObject _prefab = null;
        #endregion

        #region Field
        private SupportUserInfo _supportUserInfo = null;
        #endregion

        #region Properties
        private static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }
                return _prefab;
            }
        }

        internal SupportUserInfo SupportUserInfo
        {
            get
            {
                return _supportUserInfo;
            }
            // Fills every part of the row. friend_flag drives two parts: a friend gets the
            // FriendIcon sprite and no request button, and anyone else gets NotFriendIcon and a
            // visible button. The points label is the localized prefix, a space and friend_point.
            set
            {
                _supportUserInfo = value;

                // キャラアイコン
                var iconView = CharacterIconView.CreateInstance(this.FindChildGO(Controls.Character), false);
                iconView.SupportCharacterInfo = value.support_character;
                // Fits the icon to the slot width; a slot 100 wide and an icon 200 wide give a
                // scale of 0.5 on both x and y.
                var scale = this.GetChildComponent<UIWidget>(Controls.Character).width / (float)iconView.GetComponent<UIWidget>().width;
                iconView.transform.localScale = new Vector3(scale, scale, 1.0f);

                // ランク
                this.GetChildComponent<UILabel>(Controls.LabelRank).text = value.rank.ToString();

                // フレンドアイコン
                this.GetChildComponent<UISprite>(Controls.FriendIcon).spriteName = !value.friend_flag ? NotFriendIcon : FriendIcon;

                // 名前
                this.GetChildComponent<UILabel>(Controls.LabelName).text = value.name;

                // 申請ボタン
                this.FindChildGO(Controls.BtnRequest).SetActive(!value.friend_flag);

                // つぶやき
                this.GetChildComponent<UILabel>(Controls.LabelComment).text = value.comment;

                // 助太刀使用フレンド申請時に獲得できるポイント
                this.GetChildComponent<UILabel>(Controls.LabelGetFriendPoint).text = MonsumLocalization.Get(LocalizationKey.quest_get_friend_point_prefix) + " "
                    + value.friend_point.ToString();
            }
        }

        /// <summary>
        /// 申請ボタン押下イベント
        /// </summary>
        internal Action OnClickRequest { get; set; }

        /// <summary>
        /// キャラアイコン押下時のイベント
        /// </summary>
        internal Action OnClickCharacterIcon { get; set; }
        #endregion

        #region CreateInstance
        /// <summary>
        /// 行のインスタンスを生成する
        /// </summary>
        /// <returns>行ビュー</returns>
        /// <param name="parent">親となるGameObject</param>
        internal static SupportUserRowView CreateInstance(GameObject parent)
        {
            // The new row sits under parent and stays empty until SupportUserInfo is assigned.
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(SupportUserRowView).Name;

            return go.GetComponent<SupportUserRowView>();
        }
        #endregion

        #region Public method
        /// <summary>
        /// 申請済み設定を行う
        /// </summary>
        internal void SetRequested()
        {
            // Grays the whole row, stops the button from taking input and changes its label to the
            // localized requested text; nothing here undoes this state.
            this.SetGrayOut(true);
            this.GetChildComponent<MonsumButton>(Controls.BtnRequest).InteractionEnabled = false;
            this.GetChildComponent<UILabel>(Controls.LabelBtnRequest).text = MonsumLocalization.Get(LocalizationKey.friend_requested);
        }
        #endregion

        #region Mono
        private void OnEnable()
        {
            // Both subscriptions are renewed on each enable and ended on disable by
            // TakeUntilDisable. The handlers are read at click time and must be assigned before
            // the first click.
            this.GetChildComponent<UIButton>(Controls.BtnRequest).OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe((_) => OnClickRequest())
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.Character).OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe((_) => OnClickCharacterIcon())
                .AddTo(this);
        }
        #endregion
    }
}
