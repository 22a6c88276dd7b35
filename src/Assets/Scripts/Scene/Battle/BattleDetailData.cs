/*
 * Collects what happens during one battle: broken object keys, kill counts per enemy key, the
 * highest single damage, turn counts and the number of continues. BattleData.GetFinalStageResults
 * copies these totals into the result sent to the server, and continueTimes is sent as the count
 * in a continue request.
 */
using System.Collections.Generic;


namespace App.Scene.Battle {
    [System.Serializable]
    public class BattleDetailData {
        /// <summary>
        /// Starting continue count used by the constructor; it is sent unchanged in the first
        /// continue request.
        /// </summary>
        const int DefaultContinueTimes = 1;
        /// <summary>
        /// 破壊した宝箱 config
        /// </summary>
        public List<string> break_object_keys;

        /// <summary>
        /// キルした敵の編成前のキー
        /// </summary>
        public Dictionary<string, int> kill_enemy_keys;

        /// <summary>
        /// Flag for a battle skill used during the current turn; only its reset to false is set
        /// here.
        /// </summary>
        public bool usedBattleSkillThisTurn;

        /// <summary>
        /// 破壊した宝箱の数
        /// </summary>
        public int break_static_treasure_box_count;

        /// <summary>
        /// ボスの最大オーバーソウル.
        /// </summary>
        public int overkillDamageBoss;

        /// <summary>
        /// 一回のダメージ config
        /// </summary>
        public int max_damage;

        /// <summary>
        /// ターン config
        /// </summary>
        public int total_turn;

        /// <summary>
        /// ボスバトルまでのターン config
        /// </summary>
        public int boss_battle_turn;

        public int continueTimes { get; set; }

        public BattleDetailData() {
            continueTimes = DefaultContinueTimes;
            break_object_keys = new List<string>();
            kill_enemy_keys = new Dictionary<string, int>();
            usedBattleSkillThisTurn = false;
            break_static_treasure_box_count = 0;
            overkillDamageBoss = 0;
            max_damage = 0;
            total_turn = 1;
            boss_battle_turn = 0;
        }

        /// <summary>
        /// 敵を倒したら追加
        /// </summary>
        internal void AddKillEnemy(string enemyKey, int count = 1) {
            if (kill_enemy_keys.ContainsKey(enemyKey)) {
                kill_enemy_keys[enemyKey] += count;
            } else {
                kill_enemy_keys.Add(enemyKey, count);
            }
        }
    }
}
