/*
 * Shows one character card for the job-change confirmation: name, icon, star icons and six status
 * values. Status labels whose stat is raised by an unlocked potential are highlighted. The card is
 * filled in one of two ways. Assigning UserCharacterInfo shows an owned character's current stats
 * and records its potential level. SetCharacterInfo shows a master character at its minimum or
 * maximum stats and then adds potential bonuses for that recorded level. Both paths reset label
 * colours first, so SetCharacterInfo depends on PotentialLevel having been set beforehand, either
 * by the UserCharacterInfo setter or through the public field.
 */
namespace App.View.Character.JobChange
{
    using System.Linq;
    using App.Api.DomainModel;
    using App.Api.EnumModel;
    using App.View.Character.Common;
    using App.Localize;
    using UnityEngine;
    using App.Api.DomainModelDecorator;
    using CharacterInfo = App.Api.DomainModel.CharacterInfo;

    /// <summary>
    /// キャラクターの成長イメージを表示するレイアウト
    /// </summary>
    internal sealed class JobChangeConfirmCharacterStatusView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("RarityGrid")]
            RarityGrid,
            [StringValue("CharacterName")]
            CharacterNameLabel,
            [StringValue("CharacterIcon")]
            CharacterIconContainer,
            [StringValue("Status/HP/Label")]
            HPLabel,
            [StringValue("Status/PhysicsAttack/Label")]
            PhysicsAttackLabel,
            [StringValue("Status/PhysicsDefense/Label")]
            PhysicsDefenseLabel,
            [StringValue("Status/MagicAttack/Label")]
            MagicAttackLabel,
            [StringValue("Status/MagicDefense/Label")]
            MagicDefenseLabel,
            [StringValue("Status/Locomotion/Label")]
            LocomotionLabel,
        }

        /// <summary>
        /// This sets how many leading potentials count as unlocked for both highlighting and bonus
        /// totals. It keeps its value between calls, and at 0 no label is highlighted and no bonus
        /// is added.
        /// </summary>
        public int PotentialLevel;

        private UserCharacterInfo _userCharacterInfo;

        /// <summary>
        /// ユーザーのキャラクター情報
        /// </summary>
        public UserCharacterInfo UserCharacterInfo
        {
            get { return this._userCharacterInfo; }
            // The setter reuses an existing icon under the container or creates one, so repeated
            // assignments do not stack icons.
            set
            {
                this._userCharacterInfo = value;
                var container = this.FindChildGO(Controls.CharacterIconContainer);
                var characterIconView = container.GetComponentInChildren<CharacterIconView>() ?? CharacterIconView.CreateInstance(container, false);

                characterIconView.UserCharacterInfo = value;
                this.GetChildComponent<UILabel>(Controls.CharacterNameLabel).text = value.Name;
                this.GetChildComponent<UILabel>(Controls.HPLabel).text = value.hit_point.ToString();
                this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).text = value.physical_attack.ToString();
                this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).text = value.physical_defense.ToString();
                this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).text = value.magic_attack.ToString();
                this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).text = value.magic_defense.ToString();
                this.GetChildComponent<UILabel>(Controls.LocomotionLabel).text = value.Locomotion.ToString();

                // Colours are reset before the potentials are applied, so highlights from a
                // previous character do not carry over.
                this.ClearStatusLabelColor();

                // PotentialLevel must be assigned before PotentialInfos, because that setter reads
                // it to decide how many potentials to highlight.
                this.PotentialLevel = value.potential_level;
                this.PotentialInfos = value.PotentialInfos;
                this.SetOfficialRarityIcons(value.OfficialRarityInfo.star_level);
            }
        }

        /// <summary>
        /// 派閥レアリティアイコンを配置する
        /// </summary>
        /// <param name="starLevel">星レベル</param>
        private void SetOfficialRarityIcons(int starLevel)
        {
            var grid = this.GetChildComponent<UIGrid>(Controls.RarityGrid);
            // Old stars are destroyed first, so reassigning the card replaces the icons instead of
            // adding to them.
            grid.transform.DestroyChildren();
            // One icon is created per star level, so a star level of 3 creates three icons before
            // the grid is laid out.
            starLevel.Times(_ =>
                OfficialRarityIconView.CreateInstance(grid.gameObject)
            );
            grid.Reposition();
        }

        /// <summary>
        /// Rewrites the status labels with potential bonuses added. Each stat starts from the
        /// card's base value: the minimum when isEqual is false and the maximum when it is true,
        /// while locomotion uses its single value. The method then adds each unlocked potential's
        /// value to the matching stat. Stats that no unlocked potential touches keep the text
        /// SetCharacterInfo already wrote.
        /// </summary>
        private void ChangePotencialValue(CharacterInfo characterInfo, bool isEqual)
        {
            var hpMax = !isEqual ? characterInfo.hit_point_min : characterInfo.hit_point_max;
            var attackMax = !isEqual ? characterInfo.physical_attack_min : characterInfo.physical_attack_max;
            var defenseMax = !isEqual ? characterInfo.physical_defense_min : characterInfo.physical_defense_max;
            var magicAttackMax = !isEqual ? characterInfo.magic_attack_min : characterInfo.magic_attack_max;
            var magicDefenseMax = !isEqual ? characterInfo.magic_defense_min : characterInfo.magic_defense_max;
            var locomotionMax = characterInfo.locomotion;
            // Only the first PotentialLevel potentials are summed. With hit_point_max 1000,
            // isEqual true and two unlocked hit_point_up potentials of "50" and "30", the HP label
            // shows 1050 and then 1080.
            characterInfo.PotentialInfos.Take(this.PotentialLevel).ForEach(
                x =>
                {
                    switch (x.PotentialKindType)
                    {
                        case PotentialKindTypes.hit_point_up:
                            // value_str must hold an integer string, because int.Parse throws on
                            // anything else.
                            hpMax += int.Parse(x.value_str);
                            this.GetChildComponent<UILabel>(Controls.HPLabel).text = hpMax.ToString();
                            break;
                        case PotentialKindTypes.physical_attack_up:
                            attackMax += int.Parse(x.value_str);
                            this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).text = attackMax.ToString();
                            break;
                        case PotentialKindTypes.physical_defense_up:
                            defenseMax += int.Parse(x.value_str);
                            this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).text = defenseMax.ToString();
                            break;
                        case PotentialKindTypes.magic_attack_up:
                            magicAttackMax += int.Parse(x.value_str);
                            this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).text = magicAttackMax.ToString();
                            break;
                        case PotentialKindTypes.magic_defense_up:
                            magicDefenseMax += int.Parse(x.value_str);
                            this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).text = magicDefenseMax.ToString();
                            break;
                        case PotentialKindTypes.locomotion_up:
                            locomotionMax += int.Parse(x.value_str);
                            this.GetChildComponent<UILabel>(Controls.LocomotionLabel).text = locomotionMax.ToString();
                            break;
                    }
                }
                );
        }

        /// <summary>
        /// This is write-only. For each of the first PotentialLevel potentials it colours the label
        /// of the stat that potential raises with a fixed highlight colour. It never resets colours
        /// itself, so callers clear them first.
        /// </summary>
        private PotentialInfo[] PotentialInfos
        {
            set
            {
                value.Take(this.PotentialLevel).ForEach(
                    x =>
                    {
                        switch (x.PotentialKindType)
                        {
                            case PotentialKindTypes.hit_point_up:
                                this.GetChildComponent<UILabel>(Controls.HPLabel).color = new Color(0.2f, 1.0f, 0.5137255f);
                                break;
                            case PotentialKindTypes.physical_attack_up:
                                this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).color = new Color(0.2f, 1.0f, 0.5137255f);
                                break;
                            case PotentialKindTypes.magic_attack_up:
                                this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).color = new Color(0.2f, 1.0f, 0.5137255f);
                                break;
                            case PotentialKindTypes.physical_defense_up:
                                this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).color = new Color(0.2f, 1.0f, 0.5137255f);
                                break;
                            case PotentialKindTypes.magic_defense_up:
                                this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).color = new Color(0.2f, 1.0f, 0.5137255f);
                                break;
                            case PotentialKindTypes.locomotion_up:
                                this.GetChildComponent<UILabel>(Controls.LocomotionLabel).color = new Color(0.2f, 1.0f, 0.5137255f);
                                break;
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// This resets all six status labels to white and is the only place highlights are removed.
        /// </summary>
        private void ClearStatusLabelColor()
        {
            this.GetChildComponent<UILabel>(Controls.HPLabel).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.LocomotionLabel).color = Color.white;
        }

        /// <summary>
        /// キャラクター情報
        /// </summary>
        /// <param name="characterInfo">キャラクター情報</param>
        public void SetCharacterInfo(CharacterInfo characterInfo, bool isEqual)
        {
            // As in the UserCharacterInfo setter, the icon is reused if present, so the card can
            // be refilled without duplicates.
            var container = this.FindChildGO(Controls.CharacterIconContainer);
            var characterIconView = container.GetComponentInChildren<CharacterIconView>() ?? CharacterIconView.CreateInstance(container, false);
            characterIconView.CharacterInfo = characterInfo;
            // isEqual chooses between the maximum-level view and the minimum-level view for the
            // icon's level text and for every stat except locomotion.
            if (isEqual)
            {
                characterIconView.StatusValue = characterInfo.Decorate().LevelMax;

                this.ClearStatusLabelColor();
                this.GetChildComponent<UILabel>(Controls.CharacterNameLabel).text = characterInfo.name;
                this.GetChildComponent<UILabel>(Controls.HPLabel).text = characterInfo.hit_point_max.ToString();
                this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).text = characterInfo.physical_attack_max.ToString();
                this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).text = characterInfo.physical_defense_max.ToString();
                this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).text = characterInfo.magic_attack_max.ToString();
                this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).text = characterInfo.magic_defense_max.ToString();
                this.GetChildComponent<UILabel>(Controls.LocomotionLabel).text = characterInfo.locomotion.ToString();
            }
            else
            {
                characterIconView.StatusValue = characterInfo.Decorate().LevelMin;

                this.ClearStatusLabelColor();
                this.GetChildComponent<UILabel>(Controls.CharacterNameLabel).text = characterInfo.name;
                this.GetChildComponent<UILabel>(Controls.HPLabel).text = characterInfo.hit_point_min.ToString();
                this.GetChildComponent<UILabel>(Controls.PhysicsAttackLabel).text = characterInfo.physical_attack_min.ToString();
                this.GetChildComponent<UILabel>(Controls.PhysicsDefenseLabel).text = characterInfo.physical_defense_min.ToString();
                this.GetChildComponent<UILabel>(Controls.MagicAttackLabel).text = characterInfo.magic_attack_min.ToString();
                this.GetChildComponent<UILabel>(Controls.MagicDefenseLabel).text = characterInfo.magic_defense_min.ToString();
                this.GetChildComponent<UILabel>(Controls.LocomotionLabel).text = characterInfo.locomotion.ToString();
            }

            // The highlights use the PotentialLevel already stored on this view, not any value
            // taken from characterInfo.
            this.PotentialInfos = characterInfo.PotentialInfos;
            // When the level is 0 the bonus pass is skipped, and the labels keep the plain minimum
            // or maximum values.
            if (this.PotentialLevel > 0)
            {
                this.ChangePotencialValue(characterInfo, isEqual);
            }

            this.SetOfficialRarityIcons(characterInfo.OfficialRarityInfo.star_level);
        }
    }
}
