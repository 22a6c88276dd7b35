/*
 * Rebuilds the battle-skill and special-skill rows of a character detail panel each time a
 * CharacterInfo is assigned. The setter first checks the unlocked potentials to see whether the
 * battle-skill count potential or the special-skill turn potential is open. It then clears each
 * child grid, creates new SkillRowView instances under it, fills them and repositions the grid.
 * PotencialLevel, SkillUseTimes and SpecialSkillWaitTurn are read inside that setter, so they must
 * be set before CharacterInfo.
 */
using System.Linq;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Api.EnumModel;
using App.Define.Character;
using App.Util;
using App.View.Character.Common;
using UniRx;
using UnityEngine;

namespace App.View.Character.Detail
{
    /// <summary>
    /// スキル・ポテンシャルのUIラッパーの行
    /// </summary>
    internal sealed class SkillUIWrapRowView : MonoBehaviour
    {
        public int PotencialLevel;

        public int SpecialSkillWaitTurn;

        /// <summary>
        /// Indexed by battle-skill slot in the setter, so it needs at least BattleSkillRowMax
        /// entries.
        /// </summary>
        public int[] SkillUseTimes = new int[2];

        /// <summary>
        /// バトルスキル１行に最大何個バトルスキルを置くかを指定する値
        /// </summary>
        private const int	BattleSkillRowMax = 2;
        
        /// <summary>
        /// 子要素のパスのEnum
        /// </summary>
        private enum Controls
        {
            [StringValue("BattleSkill")]
            BattleSkill,
            [StringValue("SpecialSkill")]
            SpecialSkill
        }
        
        public App.Api.DomainModel.CharacterInfo CharacterInfo
        {
            set
            {
                bool IsSkillUseTimes = false;
                bool IsSpecialSkillWaitTurn = false;
                
                // Only the first PotencialLevel entries count as unlocked; with PotencialLevel 2,
                // only entries 0 and 1 are checked, and zero checks none.
                value.PotentialInfos.Take(PotencialLevel)
                    .ForEach(x=>
                    {
                        switch (x.PotentialKindType)
                        {
                            case PotentialKindTypes.battle_skill_count_up:
                                IsSkillUseTimes = true;
                                break;
                            case PotentialKindTypes.special_skill_turn_down:
                                IsSpecialSkillWaitTurn = true;
                                break;
                        }
                    });

                // Clearing old rows first keeps repeated assignments from stacking extra rows in
                // the grid.
                NGUITools.DestroyChildren(this.FindChildGO(Controls.BattleSkill).transform);
                var battleSkillGrid = this.GetChildComponent<UIGrid>(Controls.BattleSkill);
                // Two rows are always created, even for a character with fewer battle skills;
                // ElementAtOrDefault below yields null for the missing slots.
                BattleSkillRowMax.Times(_ => SkillRowView.CreateInstance(battleSkillGrid.gameObject, false));
                var battleSkillList = battleSkillGrid.GetComponentsInChildren<SkillRowView>();
                battleSkillList.ForEachWithIndex((x, i) =>
                {
                    var skillInfo = value.BattleSkillInfos.ElementAtOrDefault(i);
                    x.IsPotentialOpened = IsSkillUseTimes;
                    x.BattleSkillInfo = skillInfo;
                    if (skillInfo != null)
                    {
                        // Use times are only set for slots that hold a skill, so an empty row
                        // keeps its default.
                        x.SkillUseTimes = SkillUseTimes[i];
                    }
                });
                // Lays out the newly created rows inside the grid.
                battleSkillGrid.Reposition();

                NGUITools.DestroyChildren(this.FindChildGO(Controls.SpecialSkill).transform);
                var specialSkillGrid = this.GetChildComponent<UIGrid>(Controls.SpecialSkill);
                // The special skill always gets exactly one row, even when SpecialSkillInfo is
                // null.
                var specialSkill = SkillRowView.CreateInstance(specialSkillGrid.gameObject, false);
                specialSkill.SpecialSkillInfo = value.SpecialSkillInfo;
                specialSkill.IsPotentialOpened = IsSpecialSkillWaitTurn;
                specialSkill.SpecialSkillWaitTurn = SpecialSkillWaitTurn;
                specialSkillGrid.Reposition();
            }
        }
    }
}
