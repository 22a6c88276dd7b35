/*
 * Fills a grid with exactly three ability rows: it clears the grid, spawns three SkillRowView
 * rows, gives each the ability at its index and repositions the grid.
 */
using App.Api.DomainModel;
using App.Common;
using System.Linq;
using App.View.Character.Common;
using UnityEngine;

namespace App.View.Character.Detail
{
    /// <summary>
    /// ラップアビリティビュー
    /// </summary>
    sealed class AbilityUIWrapRowView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("Ability")]
            Ability
        }

        private const int RowMax = 3;

        /// <summary>
        /// アビリティ設定処理
        /// </summary>
        public AbilityInfo[] AbilityInfos
        {
            set {
                // Old rows are removed first so that assigning again does not stack extra rows.
                this.FindChildGO(Controls.Ability)
                    .transform.DestroyChildren();
                var grid = this.GetChildComponent<UIGrid>(Controls.Ability);
                RowMax.Times(_ => SkillRowView.CreateInstance(grid.gameObject));
                var views = grid.GetComponentsInChildren<SkillRowView>();
                // ElementAtOrDefault gives null past the array's end, so with two abilities the
                // third row is disabled and blanked. Abilities after the third are never shown.
                views.ForEachWithIndex((x,i) => x.AbilityInfo = value.ElementAtOrDefault(i));
                grid.Reposition();
            }
        }
    }
}
