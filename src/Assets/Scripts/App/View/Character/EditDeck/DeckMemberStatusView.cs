/*
 * Displays one status row of a deck member card, made of an icon, a localized title and a value
 * label. CreateInstance adds the row under a parent and stretches it to the parent. The caller
 * then sets StatusType, StatusValue, PotentialLevel and PotentialInfos in that order, because
 * PotentialInfos reads both StatusType and PotentialLevel. CenterY then moves the row to a
 * vertical position measured down from the parent's top.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Api.EnumModel;
using App.Define.Character;
using App.Util;
using UniRx;
using UnityEngine;

namespace App.View.Character.EditDeck
{
    /// <summary>
    /// デッキメンバーのステータスを表現するビュー
    /// </summary>
    internal sealed class DeckMemberStatusView : MonoBehaviour
    {
        /// <summary>
        /// 子要素のパスのEnum
        /// </summary>
        private enum Controls
        {
            [StringValue("Icon")]
            Icon,
            [StringValue("LabelTitle")]
            LabelTitle,
            [StringValue("LabelValue")]
            LabelValue,
        }

        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewCharacterEditDeck.StringValue() + typeof(DeckMemberStatusView).Name;

        /// <summary>
        /// Row height in pixels. CenterY uses the literal 42 instead of this constant, so the two
        /// have to change together.
        /// </summary>
        public const int DefaultHeight = 42;
		
        internal static DeckMemberStatusView CreateInstance(GameObject parent)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var instance = NGUITools.AddChild(parent, prefab);
            var widget = instance.GetComponent<UIWidget>();
            // Anchors every edge to the parent with zero offset, so the row fills the parent until
            // CenterY repositions it.
            widget.SetAnchor(parent, 0, 0, 0, 0);
            return instance.GetComponent<DeckMemberStatusView>();
        }

        public string StatusValue
        {
            set { this.GetChildComponent<UILabel>(Controls.LabelValue).text = value; }
        }

        internal int CenterY
        {
            set
            {
                var widget = GetComponent<UIWidget>();
                widget.bottomAnchor.relative = 1.0f;
                // Both edges are measured from the parent's top (relative 1.0), with negative
                // offsets going downward. For value 21, bottom = -(21 + 21) = -42 and top = -(21 -
                // 21) = 0, so the row spans the top 42 pixels.
                widget.bottomAnchor.absolute = -(value + 42 / 2);
                widget.topAnchor.relative = 1.0f;
                widget.topAnchor.absolute = -(value - 42 / 2);
                // Applies the changed anchor values to the widget.
                widget.ResetAndUpdateAnchors();
            }
        }

        private StatusType _statusType;
        public StatusType StatusType { 
            private get { return _statusType; }
            set
            { 
                _statusType = value;
                // The GameObject is renamed to the enum member's name.
                name = value.ToString();
                this.GetChildComponent<UILocalize>(Controls.LabelTitle).key = value.GetLocalizeKey();
                var icon = this.GetChildComponent<UISprite>(Controls.Icon);
                // Status types not listed here keep the prefab's sprite.
                switch (value)
                {
                    case StatusType.hit_point:
                        icon.spriteName = "sta_hp";
                        break;
                    case StatusType.physic_attack:
                        icon.spriteName = "sta_at";
                        break;
                    case StatusType.magic_attack:
                        icon.spriteName = "sta_mat";
                        break;
                    case StatusType.physic_defense:
                        icon.spriteName = "sta_df";
                        break;
                    case StatusType.magic_defense:
                        icon.spriteName = "sta_mdf";
                        break;
                    case StatusType.locomotion:
                        icon.spriteName = "sta_spd";
                        break;
                }
            }
        }

        private Int32 _potentialLevel;
        public int PotentialLevel
        { 
            private get { return _potentialLevel; }
            set { _potentialLevel = value; }
        }

        public PotentialInfo[] PotentialInfos
        {
            set
            {
                Boolean IsPotentialOpened = false;
                // Checks only the first PotentialLevel entries and sets the flag when one of them
                // raises this row's StatusType.
                value.Take(PotentialLevel).ForEach(x =>
                {
                    switch (x.PotentialKindType)
                    {
                        case PotentialKindTypes.hit_point_up:
                            if (StatusType == StatusType.hit_point)
                            {
                                IsPotentialOpened = true;
                            }
                            break;
                        case PotentialKindTypes.physical_attack_up:
                            if (StatusType == StatusType.physic_attack)
                            {
                                IsPotentialOpened = true;
                            }
                            break;
                        case PotentialKindTypes.magic_attack_up:
                            if (StatusType == StatusType.magic_attack)
                            {
                                IsPotentialOpened = true;
                            }
                            break;
                        case PotentialKindTypes.physical_defense_up:
                            if (StatusType == StatusType.physic_defense)
                            {
                                IsPotentialOpened = true;
                            }
                            break;
                        case PotentialKindTypes.magic_defense_up:
                            if (StatusType == StatusType.magic_defense)
                            {
                                IsPotentialOpened = true;
                            }
                            break;
                        case PotentialKindTypes.locomotion_up:
                            if (StatusType == StatusType.locomotion)
                            {
                                IsPotentialOpened = true;
                            }
                            break;
                    }
                });

                // The tint is applied only on a match; without one the label keeps whatever colour
                // it already has.
                if (IsPotentialOpened)
                {
                    this.GetChildComponent<UILabel>(Controls.LabelValue).color = new UnityEngine.Color(0.2f, 1f, 0.51372549f);
                }
            }
        }
    }
}
