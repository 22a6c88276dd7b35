/*
 * Holds the outcome of a battle for the result scene and packs it into a ResultPostParam. Most
 * results have private getters, so outside code can only write them, and they are read back only
 * through PostParam. Each access to PostParam builds a new parameter object, but arrays and the
 * dictionary are passed by reference rather than copied.
 */
using App.Api.Stages;
using System.Collections.Generic;

namespace App.Scene.Argument
{
    /// <summary>
    /// バトルリザルトシーンの引数クラス
    /// </summary>
    [System.Serializable]
    sealed class BattleResultSceneArgument
    {
        #region Accessors

        /// <summary>
        /// Readable only inside this class, so its value leaves only through PostParam, as with the
        /// other private getters here.
        /// </summary>
        internal int StagePreparationId { private get; set; }

        internal string[] BreakObjectKeys { private get; set; }

        internal int TotalTurn { private get; set; }

        internal int BossStageTurn { private get; set; }

        internal int MaxDamage { private get; set; }

        internal bool KillAllFlag { private get; set; }

        internal bool FinishingBlowFlag { private get; set; }

        internal bool NoAbnomalityStateFlag { private get; set; }

        internal bool CollectAllTreasureBoxFlag { private get; set; }

        /// <summary>
        /// The three skill counts can also be read from outside, unlike most of the other results.
        /// </summary>
        internal int SpecialSkillCount { get; set; }

        internal int BattleSkillCount { get; set; }

        internal int ComboSkillCount { get; set; }

        /// <summary>
        /// Sent as kill_enemy_counts_hash, which maps an enemy key to a count.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, int> KillEnemyKeys { private get; set; }

        /// <summary>
        /// Set to null, it is passed on as null.
        /// </summary>
        internal string[] LastConnectedUids { get; set; }

        internal bool StageClearFlag { get; set; }

        internal ResultPostParam PostParam
        {
            get
            {
                return new ResultPostParam
                {
                    stage_preparation_id = this.StagePreparationId,
                    break_object_keys = this.BreakObjectKeys,
                    total_turn = this.TotalTurn,
                    boss_stage_turn = this.BossStageTurn,
                    max_damage = this.MaxDamage,
                    kill_all_flag = this.KillAllFlag,
                    finishing_blow_flag = this.FinishingBlowFlag,
                    no_abnormality_state_flag = this.NoAbnomalityStateFlag,
                    collect_all_treasure_box_flag = this.CollectAllTreasureBoxFlag,
                    special_skill_count = this.SpecialSkillCount,
                    battle_skill_count = this.BattleSkillCount,
                    combo_skill_count = this.ComboSkillCount,
                    kill_enemy_counts_hash = this.KillEnemyKeys,
                    last_connected_uids = this.LastConnectedUids,
                };
            }
        }

        #endregion
    }
}
