/*
 * Builds a popup that compares a base character with its job-change target, side by side. One
 * static factory loads the prefab from Resources, fills paired base and target rows for battle
 * skills, special and combo skills, abilities and potentials, and grows the root widget's height
 * for each optional block it shows. Ability rows are cloned from a template label, and the bottom
 * anchor follows the longer list. A role-change notice appears only when the role types differ. An
 * overwrite notice appears only when the caller asks for it. The component returned is taken from
 * the instantiated prefab root.
 */
namespace App.View.Character.JobChange
{
    using System;
    using System.Linq;
    using App.Define;
    using App.Localize;
    using UnityEngine;
    using App.Define.Resource;
    using App.Api.DomainModel;
    using App.Api.DomainModelDecorator;
    using App.Api.EnumModel;
    using App.View.Character.Common;
    using CharacterInfo = App.Api.DomainModel.CharacterInfo;

    /// <summary>
    /// 育成先選択時する時にポップアップする確認画面のVIew
    /// </summary>
    internal sealed class JobChangeCompareConfirmView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("BattleSkill/BaseRow")]
            BattleSkillBaseRow,
            [StringValue("BattleSkill/TargetRow")]
            BattleSkillTargetRow,
            [StringValue("SpecialSkill/BaseRow")]
            SpecialSkillBaseRow,
            [StringValue("SpecialSkill/TargetRow")]
            SpecialSkillTargetRow,
            [StringValue("ComboSkill/BaseRow")]
            ComboSkillBaseRow,
            [StringValue("ComboSkill/TargetRow")]
            ComboSkillTargetRow,
            [StringValue("Ability")]
            Ability,
            [StringValue("Ability/BaseTable")]
            AbilityBaseTable,
            [StringValue("Ability/TargetTable")]
            AbilityTargetTable,
            [StringValue("Potential/BaseTableWidget/Table")]
            BasePotentialTable,
            [StringValue("Potential/ChangedTableWidget/Table")]
            ChangedPotentialTable,
            [StringValue("Potential/LabelConfirmRoleChangeMessage")]
            LabelConfirmRoleChangeMessage,
            [StringValue("ConfirmMessageLabel")]
            ConfirmMessageLabel,
        }

        /// <summary>
        /// This offset is applied to the ability block's bottom anchor relative to the last ability
        /// row.
        /// </summary>
        private const int AbilityWindowAnchorBottom = -20;

        /// <summary>
        /// The prefab path is the job-change view directory plus the class name, so the prefab
        /// under Resources must carry exactly this name.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterJobChange.StringValue() + typeof(JobChangeCompareConfirmView).Name;

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="baseUserCharacterInfo">育成素材の情報</param>
        /// <param name="targetCharacterInfo">育成先の情報</param>
        /// <returns>ポップアップするView</returns>
        public static JobChangeCompareConfirmView CreateInstance(
            UserCharacterInfo baseUserCharacterInfo,
            CharacterInfo targetCharacterInfo,
            bool showOverWriteCOnfirmMessage = false
            )
        {
            var selectedCharacterInfo = baseUserCharacterInfo.CharacterInfo;
            // The popup is a fresh instance each time. Every height adjustment below starts from
            // the prefab's own size.
            var go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(PrefabPath)) as GameObject;
            go.name = typeof(JobChangeCompareConfirmView).Name;
            // The root widget is the popup background. Its height is increased for the extra
            // ability rows and for each message that is shown.
            var bgWidget = go.GetComponent<UIWidget>();

            #region バトルスキル

            var bsbGO = go.FindChildGO(Controls.BattleSkillBaseRow);
            // Labels are found by index suffix, for example "Name_0" and "UseTimes_0". The prefab
            // must therefore have a labelled pair for every battle skill in the list.
            selectedCharacterInfo.BattleSkillInfos.ForEachWithIndex((x, i) =>
            {
                bsbGO.GetChildComponent<UILabel>("Name_" + i).text = x.name;
                bsbGO.GetChildComponent<UILabel>("UseTimes_" + i).text = x.Decorate().UseTimes;
            });

            var bstGO = go.FindChildGO(Controls.BattleSkillTargetRow);
            targetCharacterInfo.BattleSkillInfos.ForEachWithIndex((x, i) =>
            {
                bstGO.GetChildComponent<UILabel>("Name_" + i).text = x.name;
                bstGO.GetChildComponent<UILabel>("UseTimes_" + i).text = x.Decorate().UseTimes;
            });

            #endregion

            #region スペシャルスキル

            // A missing special skill leaves that row as the prefab defines it. The same null
            // check applies to combo skills below.
            if (selectedCharacterInfo.SpecialSkillInfo != null)
            {
                var sbsGO = go.FindChildGO(Controls.SpecialSkillBaseRow);
                sbsGO.GetChildComponent<UILabel>("Name").text = selectedCharacterInfo.SpecialSkillInfo.name;
                // The wait count is shown as the localized "wait turn" word, a colon and the
                // number.
                sbsGO.GetChildComponent<UILabel>("UseTimes").text = string.Format("{0}:{1}", MonsumLocalization.Get(LocalizationKey.wait_turn), selectedCharacterInfo.SpecialSkillInfo.wait_turn);
            }
            if (targetCharacterInfo.SpecialSkillInfo != null)
            {
                var stsGO = go.FindChildGO(Controls.SpecialSkillTargetRow);
                stsGO.GetChildComponent<UILabel>("Name").text = targetCharacterInfo.SpecialSkillInfo.name;
                stsGO.GetChildComponent<UILabel>("UseTimes").text = string.Format("{0}:{1}", MonsumLocalization.Get(LocalizationKey.wait_turn), targetCharacterInfo.SpecialSkillInfo.wait_turn);
            }

            #endregion

            if (selectedCharacterInfo.ComboSkillInfo != null)
            {
                var csbGO = go.FindChildGO(Controls.ComboSkillBaseRow);
                csbGO.GetChildComponent<UILabel>("Name").text = selectedCharacterInfo.ComboSkillInfo.name;
            }

            if (targetCharacterInfo.ComboSkillInfo != null)
            {
                var stGO = go.FindChildGO(Controls.ComboSkillTargetRow);
                stGO.GetChildComponent<UILabel>("Name").text = targetCharacterInfo.ComboSkillInfo.name;
            }

            #region 特性

            var abilityWidget = go.GetChildComponent<UIWidget>(Controls.Ability);
            var abilityBaseTable = go.GetChildComponent<UITable>(Controls.AbilityBaseTable);
            var abilityTargetTable = go.GetChildComponent<UITable>(Controls.AbilityTargetTable);
            // This label is used as a template: its text is set and then it is cloned once per
            // ability. The template itself is hidden afterwards.
            var tempLabel = abilityBaseTable.GetChildComponent<UILabel>("Name");

            var baseAbilities = selectedCharacterInfo.AbilityInfos;
            var targetAbilities = targetCharacterInfo.AbilityInfos;
            // This ends as the last cloned row of the longer ability list and becomes the bottom
            // anchor target. It stays null when neither character has abilities.
            GameObject abilityBottomTarget = null;
            selectedCharacterInfo.AbilityInfos.ForEach(x =>
            {
                // The text must be set before AddChild, because the clone copies the template's
                // current text.
                tempLabel.text = x.name;
                abilityBottomTarget = NGUITools.AddChild(abilityBaseTable.gameObject, tempLabel.gameObject);
            });
            targetCharacterInfo.AbilityInfos.ForEach(x =>
            {
                tempLabel.text = x.name;
                var addGameObj = NGUITools.AddChild(abilityTargetTable.gameObject, tempLabel.gameObject);
                // A target row replaces the anchor only when the target has more abilities than
                // the base. With 2 base and 3 target abilities, the anchor ends on the third
                // target row. On a tie, it stays on the last base row.
                if (baseAbilities.Count() < targetAbilities.Count())
                {
                    abilityBottomTarget = addGameObj;
                }
            });
            tempLabel.gameObject.SetActive(false);
            // Reposition lays out the new clones before the anchor and height are computed from
            // them.
            abilityBaseTable.Reposition();
            abilityTargetTable.Reposition();

            if (abilityBottomTarget != null)
            {
                abilityWidget.bottomAnchor.target = abilityBottomTarget.transform;
                abilityWidget.bottomAnchor.Set(0, AbilityWindowAnchorBottom);
                // The background gains one label height for every row past the first in the table
                // with more children. For example, a child count of 3 adds two label heights.
                bgWidget.height += (int)(tempLabel.height * (Mathf.Max(abilityBaseTable.transform.childCount, abilityTargetTable.transform.childCount) - 1));
            }

            #endregion

            #region ポテンシャル

            var basePotentialTable = go.GetChildComponent<UITable>(Controls.BasePotentialTable);
            // レベルマックスでない可能性があるのでUserCharacterInfoから取得する
            baseUserCharacterInfo.RoleInfo.PotentialInfos.ForEachWithIndex((x, i) =>
            {
                PotentialIconView.CreateInstance(basePotentialTable.gameObject, x, Layers.Window, i < baseUserCharacterInfo.potential_level);
            });
            basePotentialTable.Reposition();

            var changedPotentialTable = go.GetChildComponent<UITable>(Controls.ChangedPotentialTable);
            targetCharacterInfo.JobInfo.RoleInfo.PotentialInfos.ForEachWithIndex((x, i) =>
            {
                // The target's potentials are shown using the base character's potential_level, so
                // the same number of leading slots appear unlocked on both sides.
                PotentialIconView.CreateInstance(changedPotentialTable.gameObject, x, Layers.Window, i < baseUserCharacterInfo.potential_level);
            });
            changedPotentialTable.Reposition();

            // Role types are compared through the base's RoleInfo against the target's
            // JobInfo.RoleInfo.
            if (baseUserCharacterInfo.RoleInfo.RoleType != targetCharacterInfo.JobInfo.RoleInfo.RoleType)
            {
                // ポテンシャルに加え、職業系統が異なる場合
                var message = MonsumLocalization.Get(LocalizationKey.popup_message_confirm_change_role_overwrite);
                // Enum.Parse turns the role_key string into a RoleType. It throws if the string
                // names no RoleType member, and the result picks the localization key for the role
                // name.
                var baseRoleKey = JobInfo.GetLocalizeKey((Api.EnumModel.RoleType)Enum.Parse(typeof(Api.EnumModel.RoleType), baseUserCharacterInfo.JobInfo.role_key));
                var baseRoleKeyString = MonsumLocalization.Get(baseRoleKey.ToString());

                var roleKey = JobInfo.GetLocalizeKey((Api.EnumModel.RoleType)Enum.Parse(typeof(Api.EnumModel.RoleType), targetCharacterInfo.JobInfo.role_key));
                var targetRoleKeyString = MonsumLocalization.Get(roleKey.ToString());

                var confirmRoleChangeMessageLabel = go.GetChildComponent<UILabel>(Controls.LabelConfirmRoleChangeMessage);
                // The localized template gets the base role name as {0} and the target role name
                // as {1}.
                confirmRoleChangeMessageLabel.text = string.Format(message, baseRoleKeyString, targetRoleKeyString);
                // The background grows by the label's rendered height only when the notice is
                // shown.
                bgWidget.height += (int)confirmRoleChangeMessageLabel.localSize.y;
            }
            else
            {
                var confirmRoleChangeMessageLabel = go.GetChildComponent<UILabel>(Controls.LabelConfirmRoleChangeMessage);
                // Without the notice the background keeps its prefab height, and the label is both
                // deactivated and scaled to zero.
                confirmRoleChangeMessageLabel.gameObject.SetActive(false);
                confirmRoleChangeMessageLabel.transform.localScale = Vector3.zero;
            }

            var confirmMessageLabel = go.GetChildComponent<UILabel>(Controls.ConfirmMessageLabel);
            // This flag defaults to false, so the overwrite notice is shown only when the caller
            // passes true.
            if (showOverWriteCOnfirmMessage)
            {
                bgWidget.height += (int)confirmMessageLabel.localSize.y;
                confirmMessageLabel.text = MonsumLocalization.Get(LocalizationKey.popup_message_confirm_change);
            }
            else
            {
                confirmMessageLabel.gameObject.SetActive(false);
                confirmMessageLabel.transform.localScale = Vector3.zero;
            }

            #endregion
            // The JobChangeCompareConfirmView component must sit on the prefab root; any other
            // placement would leave this call returning null.
            return go.GetComponent<JobChangeCompareConfirmView>();
        }
    }
}
