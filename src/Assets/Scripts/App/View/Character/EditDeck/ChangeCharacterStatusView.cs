/*
 * Fills one character status panel from a UserCharacterInfo: the icon with its level, six stat
 * labels, two battle-skill names, the special and combo skill names and a weapon label. The public
 * UserCharacterInfo setter is the only entry point. It forwards the master data to the private
 * CharacterInfo setter and then passes the potentials to the private PotentialInfos setter, which
 * tints the stat labels whose potential is unlocked. A null character leaves dashes in every text
 * label.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Api.EnumModel;
using App.Util;
using App.View.Character.Common;
using UnityEngine;

namespace App.View.Character.EditDeck
{
    /// <summary>
    /// 「キャラクター基本ステータス」を表現するビュー
    /// </summary>
    internal sealed class ChangeCharacterStatusView : MonoBehaviour
    {		
        /// <summary>
        /// 子要素のパスのEnum
        /// </summary>
        private enum Controls
        {
            [StringValue("CharacterIcon")]
            CharacterIcon,
            [StringValue("HP")]
            HpLabel,
            [StringValue("Locomotion")]
            LocomotionLabel,
            [StringValue("PhysicsAttack")]
            PhysicsAttackLabel,
            [StringValue("PhysicsDefense")]
            PhysicsDefenseLabel,
            [StringValue("MagicAttack")]
            MagicAttackLabel,
            [StringValue("MagicDefense")]
            MagicDefenseLabel,
            [StringValue("BattleSkill1")]
            BattleSkillLabel1,
            [StringValue("BattleSkill2")]
            BattleSkillLabel2,
            [StringValue("SpecialSkill")]
            SpecialSkillLabel,
            [StringValue("ComboSkill")]
            ComboSkillLabel,
            [StringValue("Weapon")]
            WeaponLabel,
        }
        
        /// <summary>
        /// Number of leading potential entries treated as unlocked. It is stored from
        /// potential_level just before PotentialInfos is assigned, because that setter reads it.
        /// </summary>
        private Int32 PotentialLevel;

        /// <summary>
        /// 新しいユーザキャラクター情報を設定する
        /// </summary>
        /// <value>The new user character info.</value>
        internal UserCharacterInfo UserCharacterInfo
        {
            set
            {
                // The icon is rebuilt on every assignment, including null, and the icon view
                // receives the same value.
                var iconGO = this.FindChildGO(Controls.CharacterIcon);
                NGUITools.DestroyChildren(iconGO.transform);
                var characterIconView = CharacterIconView.CreateInstance(iconGO, false);
                characterIconView.UserCharacterInfo = value;

                // The null branch writes dashes for the stats and clears the skill and weapon
                // labels through CharacterInfo.
                if (value == null)
                {
                    CharacterInfo = null;
                    this.GetChildComponent<UILabel>(Controls.HpLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.LocomotionLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).text = "-";
                }
                else
                {
                    // The icon shows the level taken from the decorated model, while the stat
                    // labels below use the raw fields.
                    characterIconView.StatusValue = value.Decorate().Level;
                    CharacterInfo = value.CharacterInfo;
                    this.GetChildComponent<UILabel>(Controls.HpLabel).text = value.hit_point.ToString();
                    this.GetChildComponent<UILabel>(Controls.LocomotionLabel).text = value.Locomotion.ToString();
                    this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).text = value.physical_attack.ToString();
                    this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).text = value.physical_defense.ToString();
                    this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).text = value.magic_attack.ToString();
                    this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).text = value.magic_defense.ToString();

                    // Must come before the PotentialInfos assignment, because that setter limits
                    // itself with PotentialLevel.
                    PotentialLevel = value.potential_level;
                    PotentialInfos = value.PotentialInfos;
                }
            }
        }	
		
        private CharacterInfo CharacterInfo
        {
            set
            {
                if (value == null)
                {
                    this.GetChildComponent<UILabel>(Controls.BattleSkillLabel1).text = "-";
                    this.GetChildComponent<UILabel>(Controls.BattleSkillLabel2).text = "-";
                    this.GetChildComponent<UILabel>(Controls.SpecialSkillLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.ComboSkillLabel).text = "-";
                    this.GetChildComponent<UILabel>(Controls.WeaponLabel).text = "-";
                }
                else
                {
                    // The array makes index access possible, and the count checks guard characters
                    // with fewer than two battle skills. With one skill, slot 1 shows its name and
                    // slot 2 shows " -".
                    var battleSkills = value.BattleSkillInfos.ToArray();
                    if (battleSkills.Count() >= 1)
                    {
                        this.GetChildComponent<UILabel>(Controls.BattleSkillLabel1).text = battleSkills[0].name;
                    }
                    else
                    {
                        // Missing skills in this branch write " -" with a leading space, while the
                        // null-character branch writes "-".
                        this.GetChildComponent<UILabel>(Controls.BattleSkillLabel1).text = " -";
                    }
                    if (battleSkills.Count() >= 2)
                    {
                        this.GetChildComponent<UILabel>(Controls.BattleSkillLabel2).text = battleSkills[1].name;
                    }
                    else
                    {
                        this.GetChildComponent<UILabel>(Controls.BattleSkillLabel2).text = " -";
                    }
                    if (value.SpecialSkillInfo == null)
                    {
                        this.GetChildComponent<UILabel>(Controls.SpecialSkillLabel).text = " -";
                    }
                    else
                    {
                        this.GetChildComponent<UILabel>(Controls.SpecialSkillLabel).text = value.SpecialSkillInfo.name;
                    }
                    if (value.ComboSkillInfo == null)
                    {
                        this.GetChildComponent<UILabel>(Controls.ComboSkillLabel).text = " -";
                    }
                    else
                    {
                        this.GetChildComponent<UILabel>(Controls.ComboSkillLabel).text = value.ComboSkillInfo.name;
                    }
                    // When overwrite_weapon_key is non-empty the label shows the character's name;
                    // otherwise it shows "-".
                    this.GetChildComponent<UILabel>(Controls.WeaponLabel).text = !String.IsNullOrEmpty(value.overwrite_weapon_key) ? value.name : "-";
                }

            }
        }
        
        private PotentialInfo[] PotentialInfos
        {
            set
            {
                // Takes the first PotentialLevel entries. Each entry of a stat-raising kind tints
                // the matching stat label with the highlight colour that DeckMemberStatusView also
                // uses.
                value.Take(PotentialLevel).ForEach(x =>
                {
                    // Kinds not listed here, such as skill-related potentials, leave every label
                    // unchanged.
                    switch (x.PotentialKindType)
                    {
                        case PotentialKindTypes.hit_point_up:
                            this.GetChildComponent<UILabel>(Controls.HpLabel).color = new UnityEngine.Color(0.2f ,1f ,0.51372549f);                           
                            break;
                        case PotentialKindTypes.physical_attack_up:
                            this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).color = new UnityEngine.Color(0.2f, 1f ,0.51372549f);
                            break;
                        case PotentialKindTypes.magic_attack_up:
                            this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).color = new UnityEngine.Color(0.2f, 1f ,0.51372549f);
                            break;
                        case PotentialKindTypes.physical_defense_up:
                            this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).color = new UnityEngine.Color(0.2f, 1f ,0.51372549f);
                            break;
                        case PotentialKindTypes.magic_defense_up:
                            this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).color = new UnityEngine.Color(0.2f ,1f ,0.51372549f);
                            break;
                        case PotentialKindTypes.locomotion_up:
                            this.GetChildComponent<UILabel>(Controls.LocomotionLabel).color = new UnityEngine.Color(0.2f, 1f ,0.51372549f);
                            break;
                    }
                });
            }
        }
    }
}
