/*
 * Builds one deck member card and places it horizontally by its centre X. The card holds a
 * character icon, a header styled differently for the leader and for other members, and one
 * DeckMemberStatusView for every StatusType value. CreateInstance creates and fills those status
 * rows, and SetHeight later spaces them vertically to fit a given card height. OnEnable wires the
 * icon's click and long press to the OnIconClick and OnIconLongPress callbacks.
 */
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Define.Character;
using App.Util;
using App.View.Character.Common;
using UniRx;
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.EnumModel;

namespace App.View.Character.EditDeck
{
    /// <summary>
    /// デッキメンバービュー
    /// </summary>
    internal sealed class DeckMemberView : MonoBehaviour
    {
        /// <summary>
        /// 横幅デフォルト値
        /// </summary>
        public const int DefaultWidth = 186;
		
        /// <summary>
        /// 子要素のパスのEnum
        /// </summary>
        private enum Controls
        {
            [StringValue("Background")]
            Background,
            [StringValue("MemberType")]
            MemberTypeContainer,
            [StringValue("MemberType/LeaderIcon")]
            LeaderIcon,
            [StringValue("MemberType/Background")]
            MemberTypeBackground,
            [StringValue("MemberType/Label")]
            MemberTypeLabel,
            [StringValue("CharacterIcon")]
            CharacterIcon,
            [StringValue("Status")]
            Status,
        }

        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewCharacterEditDeck.StringValue() + typeof(DeckMemberView).Name;

        /// <summary>
        /// Called from the OnEnable subscriptions; leaving it null makes a click do nothing.
        /// </summary>
        internal Action OnIconClick { get; set; }

        internal Action OnIconLongPress { get; set; }

        /// <summary>
        /// Filled in StatusType enum order by CreateInstance; SetHeight positions the rows by their
        /// index in this list.
        /// </summary>
        private List<DeckMemberStatusView> statusViewList = new List<DeckMemberStatusView>();

        internal static DeckMemberView CreateInstance(GameObject parent, DeckMemberType type, UserCharacterInfo userCharacterInfo, int centerX)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var instance = NGUITools.AddChild(parent, prefab);
            var widget = instance.GetComponent<UIWidget>();
            // Sets the left and right offsets to centerX ± 93; for centerX 300 that gives 207 and
            // 393. Setting the right relative to 0 measures the right edge from the parent's left
            // edge as well.
            widget.SetAnchor(parent, centerX - DefaultWidth / 2, 0, centerX + DefaultWidth / 2, 0);
            widget.rightAnchor.relative = 0.0f;
            widget.ResetAndUpdateAnchors();

            var cic = CharacterIconView.CreateInstance(instance.FindChildGO(Controls.CharacterIcon), false);
            cic.UserCharacterInfo = userCharacterInfo;

            var deckMemberView = instance.GetComponent<DeckMemberView>();
            deckMemberView.Type = type;
			
            // ステータスビューを作成する
            var statusContainer = instance.FindChildGO(Controls.Status);
			
            // One status row is created per enum value, so adding a StatusType value adds a row.
            var statusTypeList = Enum.GetValues(typeof(StatusType)).Cast<StatusType>().ToList();
            statusTypeList.ForEachWithIndex((x, i) =>
            {
                var statusView = DeckMemberStatusView.CreateInstance(statusContainer);
                statusView.StatusType = x;
                // For an empty slot the rows show "-" and skip the potential check entirely.
                if (userCharacterInfo != null)
                {
                    statusView.StatusValue = userCharacterInfo.GetNonDecorateValue(x);
                    // Must come before PotentialInfos, because that setter reads PotentialLevel.
                    statusView.PotentialLevel = userCharacterInfo.potential_level;
                    statusView.PotentialInfos = userCharacterInfo.PotentialInfos;
                }
                else
                {
                    statusView.StatusValue = "-";
                }
                deckMemberView.statusViewList.Add(statusView);
            });
            return deckMemberView;
        }

        private DeckMemberType Type
        {
            set
            {
                this.GetChildComponent<UILocalize>(Controls.MemberTypeLabel).key = CharacterDefine.GetLocalizeKey(value);
                // The leader gets its own window sprites and icon; every other member type shares
                // the sub sprites.
                this.GetChildComponent<UISprite>(Controls.Background).spriteName = value == DeckMemberType.Leader ? "party_ri_win" : "party_sub_win";
                this.GetChildComponent<UISprite>(Controls.MemberTypeBackground).spriteName = value == DeckMemberType.Leader ? "pa_ri_win" : "pa_sub_win";
                this.FindChildGO(Controls.LeaderIcon).SetActive(value == DeckMemberType.Leader);
                var mtWidget = this.GetChildComponent<UIWidget>(Controls.MemberTypeContainer);
                if (value == DeckMemberType.Leader)
                {
                    // The leader header is inset 20 pixels on each side. Other types are inset 186
                    // / 2 - 51 = 42, which gives a narrower header.
                    mtWidget.leftAnchor.absolute = 20;
                    mtWidget.rightAnchor.absolute = -20;
                }
                else
                {
                    mtWidget.leftAnchor.absolute = DefaultWidth / 2 - 51;			
                    mtWidget.rightAnchor.absolute = -(DefaultWidth / 2 - 51);
                }
                mtWidget.ResetAndUpdateAnchors();
            }
        }
		
        internal void SetHeight(int height)
        {
            var statusTypeList = Enum.GetValues(typeof(StatusType)).Cast<StatusType>().ToList();
			
            // Integer division. With six status types and height 600, the margin is (600 - 250 -
            // 252) / 6 = 16. A small height makes the margin negative, so the rows overlap.
            var statusViewMargin = (height - 250 - DeckMemberStatusView.DefaultHeight * statusTypeList.Count()) / statusTypeList.Count();
			
            statusViewList.ForEachWithIndex((x, i) =>
            {
                // With margin 16, the centres are 21 for row 0 and 79 for row 1, each step adding
                // 42 + 16.
                var centerY = (DeckMemberStatusView.DefaultHeight / 2) + 
                    (DeckMemberStatusView.DefaultHeight + statusViewMargin) * i;
                x.CenterY = centerY;
            });
        }

        private void OnEnable()
        {
            var charaIconButton = this.GetChildComponent<UIButton>(Controls.CharacterIcon);
            // TakeUntilDisable ends both subscriptions when the object is disabled, so each
            // OnEnable subscribes again without leaving duplicates. AddTo also disposes them when
            // the object is destroyed.
            charaIconButton
                .OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
            {
                if(OnIconClick != null) OnIconClick();
            })
                .AddTo(this);
            charaIconButton
                .OnLongPressAsObservable(0.7)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
            {
                if(OnIconLongPress != null) OnIconLongPress();
            })
                .AddTo(this);
        }
    }
}
