/*
 * Shows one row of a multiplayer reward list: a player's name, player-number icon, support
 * character icon and up to two reward boxes. CreateInstance adds the cached prefab under a parent
 * and feeds the MultiPlayRewardInfo setter. That setter creates a TreasureBoxView for each reward
 * that is present and collects it, so callers can reach the boxes through TreasureBoxViews. While
 * the row is enabled, clicks on the character icon are passed to OnClickCharacterIcon with the
 * stored support character.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.View.Character;
using App.View.Character.Common;
using App.Define.Resource;

namespace App.View.BattleResult
{
    internal sealed class  MultiPlayRewardRowView : MonoBehaviour
    {
        /// <summary>
        /// Sprite name for the player number; player_num 2 gives "multi_2p".
        /// </summary>
        private const string PlayerNumberIconNameFormat = "multi_{0}p";

        private static readonly string PrefabPath = ALBELOREnumEx.StringValue(PrefabDirectoryPath.ViewBattleResult) + typeof(MultiPlayRewardRowView).Name;
        /// <summary>
        /// Shared by all rows; loaded from Resources on the first Prefab access and reused
        /// afterwards.
        /// </summary>
        private static GameObject _prefab = null;

        private SupportCharacterInfo _supportCharacter = null;

        /// <summary>
        /// Boxes in creation order, friend reward first and multiplayer reward second, holding only
        /// the rewards that were present.
        /// </summary>
        private List<TreasureBoxView> treasureBoxViewList = new List<TreasureBoxView>();

        internal TreasureBoxView[] TreasureBoxViews
        {
            get
            {
                // Returns a new array on each call, so callers cannot change the row's own list.
                return treasureBoxViewList.ToArray();
            }
        }

        #region Event
        public Action<SupportCharacterInfo> OnClickCharacterIcon { get; set; }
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

        private MultiPlayRewardInfo MultiPlayRewardInfo
        {
            set
            {
                // 報酬
                var uiBoxFriend = this.FindChildGO(Controls.BoxContainerRewardFriend);
                var giftInfoFriend = value.FriendRewardItemInfo;
                // The container's parent is toggled rather than the container itself, so
                // everything grouped with the box is hidden when the friend reward is null.
                uiBoxFriend.transform.parent.gameObject.SetActive(giftInfoFriend != null);
                if (giftInfoFriend != null)
                {
                    var treasureBoxViewFriend = TreasureBoxView.CreateInstance(uiBoxFriend);
                    treasureBoxViewFriend.SetData(giftInfoFriend.RewardBoxColor, giftInfoFriend.giftship_info, true);
                    treasureBoxViewList.Add(treasureBoxViewFriend);
                }

                var uiBoxMultiPlay = this.FindChildGO(Controls.BoxContainerRewardMultiPlay);
                var giftInfoMultiPlay = value.MultiPlayRewardItemInfo;
                uiBoxMultiPlay.transform.parent.gameObject.SetActive(giftInfoMultiPlay != null);
                if (giftInfoMultiPlay != null)
                {
                    var treasureBoxViewMultiPlay = TreasureBoxView.CreateInstance(uiBoxMultiPlay);
                    treasureBoxViewMultiPlay.SetData(giftInfoMultiPlay.RewardBoxColor, giftInfoMultiPlay.giftship_info, true);
                    treasureBoxViewList.Add(treasureBoxViewMultiPlay);
                }

                // ユーザー名
                this.GetChildComponent<UILabel>(Controls.LabelName).text = value.user_name;

                // プレイヤー番号
                this.GetChildComponent<UISprite>(Controls.IconPlayerNumber).spriteName = string.Format(PlayerNumberIconNameFormat, value.player_num);

                // 助太刀キャラ
                SupportCharacter = value.support_character;
            }
        }

        private SupportCharacterInfo SupportCharacter
        {
            get
            {
                return _supportCharacter;
            }
            set
            {
                _supportCharacter = value;

                // Each assignment creates an icon under the Character slot and scales it evenly to
                // the slot width; a slot 100 wide and an icon 200 wide give a scale of 0.5.
                var iconView = CharacterIconView.CreateInstance(this.FindChildGO(Controls.Character), false);
                iconView.SupportCharacterInfo = value;
                var scale = this.GetChildComponent<UIWidget>(Controls.Character).width / (float)iconView.GetComponent<UIWidget>().width;
                iconView.transform.localScale = new Vector3(scale, scale, 1.0f);
            }
        }
        #endregion

        #region CreateInstance
        /// <summary>
        /// The returned row already holds its data; callers still need to assign
        /// OnClickCharacterIcon.
        /// </summary>
        internal static MultiPlayRewardRowView CreateInstance(GameObject parent, MultiPlayRewardInfo multiPlayRewardInfo)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(MultiPlayRewardRowView).Name;

            var instance = go.GetComponent<MultiPlayRewardRowView>();
            instance.MultiPlayRewardInfo = multiPlayRewardInfo;
            return instance;
        }
        #endregion

        #region Mono
        private void OnEnable()
        {
            // Subscribes on each enable, and TakeUntilDisable ends the subscription on disable, so
            // only one click subscription is live per enabled period. OnClickCharacterIcon must be
            // assigned before the first click.
            this.GetChildComponent<UIButton>(Controls.Character).OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe((_) => OnClickCharacterIcon(SupportCharacter))
                .AddTo(this);
        }
        #endregion

        #region Constants
        /// <summary>
        /// Child paths under the row root; Character is read both as the icon slot widget and as
        /// the clickable button.
        /// </summary>
        private enum Controls
        {
            [StringValue("Character")]
            Character,

            [StringValue("LabelName")]
            LabelName,

            [StringValue("PlayerNumberIcon")]
            IconPlayerNumber,

            [StringValue("RewardFriend/BoxContainer")]
            BoxContainerRewardFriend,

            [StringValue("RewardMultiPlay/BoxContainer")]
            BoxContainerRewardMultiPlay,
        }
        #endregion
    }
}
