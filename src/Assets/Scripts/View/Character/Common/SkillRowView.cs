/*
 * Builds and fills one row of a character's skill list from a prefab loaded from Resources.
 * CreateInstance puts the row under a parent, sets the default skill background and caches the
 * child sprites and labels. Only after that can the data setters run, since they write through
 * those cached references. Each data setter (battle skill, special skill, combo skill, ability)
 * sends null to Disable, which greys the row, blanks its texts and hides its icons. Otherwise it
 * re-enables the row and copies icon names and texts. IsPotentialOpened is shared state that must
 * be set before a count is written for the count label to turn green.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define;
using App.Localize;
using App.Util;
using System;
using System.ComponentModel;
using UnityEngine;

namespace App.View.Character.Common
{
    /// <summary>
    /// スキル情報ビュー
    /// </summary>
    internal sealed class SkillRowView : MonoBehaviour
    {
        #region Prefab
        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewCharacterCommon.StringValue()
                                                    + typeof(SkillRowView).Name;
        #endregion

        #region Color
        /// <summary>
        /// Alpha used for the background while the row is disabled; Disable(false) puts it back to
        /// 1.
        /// </summary>
        private const float DisableBgAlpha = 0.6f;
        private static readonly Color DefaultBgColor = "8D8A9B".HexToColor();
        private static readonly Color DisableBgColor = "4C4C4C".HexToColor();
        #endregion

        #region Parameters
        private bool _isPotentialOpened;
        /// <summary>
        /// Each member's string is the child path, relative to the row, that FindChildGO and
        /// GetChildComponent use to reach that widget. Entries under IconAttributeBorder sit inside
        /// the border object, so hiding the border also hides the skill and damage-type icons.
        /// </summary>
        private enum Controls
        {
            [StringValue("Background")]
            Background,
            [StringValue("IconAttributeBorder")]
            SkillIconAttributeBorder,
            [StringValue("IconAttributeBorder/DamageType")]
            SkillIconDamageType,
            [StringValue("IconAttributeBorder/Skill")]
            SkillIcon,
            [StringValue("Name")]
            Name,
            [StringValue("IconAttackType")]
            IconAttackType,
            [StringValue("IconAttribute")]
            IconAttribute,
            [StringValue("CountTitle")]
            CountTitle,
            [StringValue("Count")]
            Count,
            [StringValue("Description")]
            Description,
        }
        /// <summary>
        /// Each member's string is the background sprite name that RowType applies. Combo and
        /// Ability share the same sprite and differ only in which children RowType hides.
        /// </summary>
        private enum RowTypes
        {
            [StringValue("win_sta_check_skill")]
            Skill,
            [StringValue("win_sta_check_skill2")]
            Combo,
            [StringValue("win_sta_check_skill2")]
            Ability,
        }

        /// <summary>
        /// These are cached by CreateInstance and stay null until it has run, so every setter that
        /// writes through them needs it first.
        /// </summary>
        private UISprite _skillIconSprite;
        private UISprite _skillSkillAttributeBorderIconSprite;
        private UISprite _skillDamageTypeIconSprite;
        private UISprite _attributeIconSprite;
        private UISprite _attackIconSprite;
        private UILabel _skillNameLabel;
        private UILabel _skillCountTitleLabel;
        private UILabel _skillCountLabel;
        private UILabel _skillDescriptionLabel;
        #endregion

        /// <summary>
        /// スキル情報
        /// </summary>
        internal BattleSkillInfo BattleSkillInfo
        {
            set {
                // A null skill leaves the row in its disabled, empty state instead of filling it.
                if (value == null) {
                    Disable = true;
                    return;
                }
                // Re-enabling resets the background and re-shows the icon children that an earlier
                // null value may have hidden.
                Disable = false;
                //--- ビュー設定
                _skillIconSprite.spriteName = value.IconName; //スキルアイコン設定
                _skillDamageTypeIconSprite.spriteName = value.DamageTypeIconName; //ダメージアイコン設定
                _skillSkillAttributeBorderIconSprite.spriteName = value.AttributeCircleIconName; //属性丸枠アイコン設定
                AttributeIcon = value.GetAttribute; //属性アイコン設定
                _attackIconSprite.spriteName = value.AttackTypeSpriteName; //攻撃種類アイコン設定
                _skillNameLabel.text = value.name; //名前設定
                // The count title is written only when use_times is positive. With zero it keeps
                // whatever text it held before, because Disable(false) does not clear it.
                if (value.use_times > 0) SkillcountTitle = LocalizationKey.use_times; //使用回数フラグセット
                _skillDescriptionLabel.text = value.description; //説明文設定
                // Unlike SkillUseTimes, this writes the count even when it is zero, showing "0".
                _skillCountLabel.text = value.use_times.ToString(); //使用回数セット
                // IsPotentialOpened must already be true when this setter runs. Setting it later
                // changes nothing until a count is written again.
                if (IsPotentialOpened) {
                    //潜在解放表示（緑色化）
                    _skillCountLabel.color = new Color(0.2f, 1f, 0.5137255f);
                }
            }
        }

        /// <summary>
        /// 物理or魔法アイコンスプライト設定
        /// </summary>
        internal string IconAttackType
        {
            // This overwrites the attack-type sprite set by a data setter, so it only sticks if
            // assigned after them.
            set { _attackIconSprite.spriteName = value; }
        }

        /// <summary>
        /// 専用スキル情報
        /// </summary>
        internal SpecialSkillInfo SpecialSkillInfo
        {
            set {
                if (value == null) {
                    Disable = true;
                    return;
                }
                Disable = false;
                //--- ビュー設定
                _skillIconSprite.spriteName = value.IconName; //スキルアイコン設定
                _skillDamageTypeIconSprite.spriteName = value.DamageTypeIconName; //ダメージアイコン設定
                _skillSkillAttributeBorderIconSprite.spriteName = value.AttributeCircleIconName; //属性丸枠アイコン設定
                AttributeIcon = value.GetAttribute; //属性アイコン設定
                _attackIconSprite.spriteName = value.AttackTypeSpriteName; //攻撃種類アイコン設定
                _skillNameLabel.text = value.name; //名前設定
                // Special skills use the wait-turn title instead of use-times, and the number
                // itself is written separately through SpecialSkillWaitTurn.
                if (value.wait_turn > 0) SkillcountTitle = LocalizationKey.wait_turn; //発動間隔ターンフラグセット
                _skillDescriptionLabel.text = value.description; //説明文設定
            }
        }

        /// <summary>
        /// 連携スキル情報
        /// </summary>
        internal ComboSkillInfo ComboSkillInfo
        {
            set {
                if (value == null) {
                    Disable = true;
                    return;
                }

                Disable = false;
                // Switching to Combo after Disable(false) only swaps the background sprite; Combo
                // hides nothing, so every icon that Disable re-showed stays visible.
                RowType = RowTypes.Combo;
                //--- ビュー設定
                _skillIconSprite.spriteName = value.IconName; //スキルアイコン設定
                _skillDamageTypeIconSprite.spriteName = value.DamageTypeIconName; //ダメージアイコン設定
                _skillSkillAttributeBorderIconSprite.spriteName = value.AttributeCircleIconName; //属性丸枠アイコン設定
                AttributeIcon = value.GetAttribute; //属性アイコン設定
                _attackIconSprite.spriteName = value.AttackTypeSpriteName; //攻撃種類アイコン設定
                _skillNameLabel.text = value.name; //名前設定
                _skillDescriptionLabel.text = value.description; //説明文設定
            }
        }

        /// <summary>
        /// 特性情報
        /// </summary>
        internal AbilityInfo AbilityInfo
        {
            set {
                if (value == null) {
                    Disable = true;
                    return;
                }
                Disable = false;
                // The order matters: Disable(false) re-activates the attribute icon and border,
                // and RowType Ability then hides them again. Only the name and description are
                // filled, and the attack-type icon stays active with whatever sprite it last had.
                RowType = RowTypes.Ability; //特性タイプセット
                //--- ビュー設定
                _skillNameLabel.text = value.name; //名前設定
                _skillDescriptionLabel.text = value.description; //説明文設定
            }
        }
        /// <summary>
        /// スキル：使用回数
        /// </summary>
        public int SkillUseTimes
        {
            set {
                // Zero or negative counts are ignored and the previous text stays. For example,
                // after BattleSkillInfo with use_times 2, setting 0 still shows "2".
                if (value <= 0) {
                    return;
                }
                _skillCountLabel.text = value.ToString(); //使用回数設定
                if (IsPotentialOpened) {
                    //潜在解放表示（緑色化）
                    _skillCountLabel.color = new Color(0.2f, 1f, 0.5137255f);
                }
            }
        }
        /// <summary>
        /// Can only be written from outside; the count setters read it to decide whether to apply
        /// the green tint.
        /// </summary>
        internal bool IsPotentialOpened
        {
            private get { return _isPotentialOpened; }
            set { _isPotentialOpened = value; }
        }
        /// <summary>
        /// 専用スキルのターン数
        /// </summary>
        public int SpecialSkillWaitTurn
        {
            set {
                // There is no lower bound here, so 0 is shown as "0".
                _skillCountLabel.text = value.ToString(); //ターン数設定
                if (IsPotentialOpened) {
                    //潜在解放表示（緑色化）
                    _skillCountLabel.color = new Color(0.2f, 1f, 0.5137255f);
                }
            }
        }
        /// <summary>
        /// Disable
        /// </summary>
        internal bool Disable
        {
            set {
                // The background is looked up on each call, but the labels below come from the
                // cache, so this setter also needs CreateInstance to have run.
                var bg = this.GetChildComponent<UISprite>(Controls.Background);
                if (value) {
                    bg.color = DisableBgColor;
                    bg.alpha = DisableBgAlpha;
                    // Disabling blanks all four texts so a reused row shows no stale data.
                    _skillNameLabel.text = string.Empty;
                    _skillCountTitleLabel.text = string.Empty;
                    _skillCountLabel.text = string.Empty;
                    _skillDescriptionLabel.text = string.Empty;
                } else {
                    bg.color = DefaultBgColor;
                    bg.alpha = 1.0f;
                }
                // These three children are always set opposite to the flag. The border contains
                // the skill and damage-type icons, so they are shown or hidden with it.
                this.FindChildGO(Controls.SkillIconAttributeBorder).SetActive(!value);
                this.FindChildGO(Controls.IconAttribute).SetActive(!value);
                this.FindChildGO(Controls.IconAttackType).SetActive(!value);
            }
        }
        /// <summary>
        /// ロウタイプセット
        /// </summary>
        private RowTypes RowType
        {
            set {
                //--- BG設定
                this.GetChildComponent<UISprite>(Controls.Background).spriteName = value.StringValue();
                //--- タイプに依存する項目表示非表示の設定
                switch (value) {
                    case RowTypes.Combo:
                        break;
                    case RowTypes.Ability:
                        this.FindChildGO(Controls.IconAttribute).SetActive(false);
                        this.FindChildGO(Controls.SkillIconAttributeBorder).SetActive(false);
                        // Re-anchors the name label to the row itself with fixed offsets, in
                        // NGUI's SetAnchor order of left, bottom, right, top. No other row type
                        // sets the anchor back.
                        this.GetChildComponent<UIWidget>(Controls.Name).SetAnchor(gameObject, 36, 76, -121, -20);
                        break;
                }
            }
        }
        /// <summary>
        /// 属性種類アイコン画像セット
        /// </summary>
        private AttributeType AttributeIcon
        {
            // Maps the attribute enum to its icon sprite name through AttributeTypeUtil.
            set { _attributeIconSprite.spriteName = AttributeTypeUtil.GetAttributeIconName(value); }
        }
        /// <summary>
        /// スキル：回数タイトル
        /// </summary>
        private LocalizationKey SkillcountTitle
        {
            // The label gets the localised string looked up at the moment of assignment, not the
            // key.
            set { _skillCountTitleLabel.text = MonsumLocalization.Get(value); }
        }

        #region Initializer
        /// <summary>
        /// Game Objectからインスタンス取得
        /// </summary>
        public static SkillRowView CreateInstance(GameObject parent, bool adjustDepth = false)
        {
            // The path is the common-character prefab directory plus the class name, so the prefab
            // asset has to be named SkillRowView.
            var prefab = Resources.Load<GameObject>(PrefabPath);
            // NGUITools.AddChild instantiates the prefab as a child of parent.
            var go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(SkillRowView).Name;

            go.transform.localPosition = Vector3.zero;

            if (adjustDepth) {
                // Each child widget's depth is raised by the parent's own UIWidget depth. For
                // example, a child at depth 2 under a parent at depth 10 becomes 12. This branch
                // needs the parent to carry a UIWidget.
                go.GetComponentsInChildren<UIWidget>().ForEach(x => { x.depth += parent.GetComponent<UIWidget>().depth; });
            }
            var viewReference = go.GetComponent<SkillRowView>();
            // This runs before the fields are cached, which works because RowType reaches children
            // only through GetChildComponent and FindChildGO. The Skill case changes nothing but
            // the background.
            viewReference.RowType = RowTypes.Skill;
            viewReference._skillIconSprite = go.GetChildComponent<UISprite>(Controls.SkillIcon);
            viewReference._skillSkillAttributeBorderIconSprite = go.GetChildComponent<UISprite>(Controls.SkillIconAttributeBorder);
            viewReference._skillDamageTypeIconSprite = go.GetChildComponent<UISprite>(Controls.SkillIconDamageType);
            viewReference._attackIconSprite = go.GetChildComponent<UISprite>(Controls.IconAttackType);
            viewReference._attributeIconSprite = go.GetChildComponent<UISprite>(Controls.IconAttribute);
            viewReference._skillNameLabel = go.GetChildComponent<UILabel>(Controls.Name);
            viewReference._skillCountTitleLabel = go.GetChildComponent<UILabel>(Controls.CountTitle);
            viewReference._skillCountLabel = go.GetChildComponent<UILabel>(Controls.Count);
            viewReference._skillDescriptionLabel = go.GetChildComponent<UILabel>(Controls.Description);
            return viewReference;
        }
        #endregion
    }
}
