/*
 * Holds six integer battle stats for a unit, marked serializable so Unity can save and show them.
 * ResetData either zeros them or copies them from another instance, reusing the same object. The +
 * operator builds a new instance with each stat summed field by field.
 */
using System;

namespace App.Scene.Battle.Unit
{
    /// <summary>
    /// ステータスデータ作成
    /// </summary>
    [Serializable]
    public class Stats
    {
        public int hit_point;
        public int physical_attack;
        public int magic_attack;
        public int physical_defense;
        public int magic_defense;
        public int locomotion;

        public Stats()
        {
        }

        /// <summary>
        /// Resets the stats data.
        /// これから新しいデータを作成するときに使う
        /// </summary>
        public void ResetData()
        {
            this.hit_point = 0;
            this.physical_attack = 0;
            this.magic_attack = 0;
            this.physical_defense = 0;
            this.magic_defense = 0;
            this.locomotion = 0;
        }

        /// <summary>
        /// Resets the stats data.
        /// 元にしたデータを使いたいときに使われるデータ
        /// </summary>
        public void ResetData(Stats base_stats)
        {
            // Copies each value, so later changes to base_stats do not reach this instance.
            // base_stats must not be null.
            this.hit_point = base_stats.hit_point;
            this.physical_attack = base_stats.physical_attack;
            this.magic_attack = base_stats.magic_attack;
            this.physical_defense = base_stats.physical_defense;
            this.magic_defense = base_stats.magic_defense;
            this.locomotion = base_stats.locomotion;
        }

        /// <summary>
        /// Operators the +.
        /// ステータスを足し算で結合する
        /// </summary>
        /// <returns>The summed stats.</returns>
        /// <param name="z">The first stats.</param>
        /// <param name="w">The second stats.</param>
        public static Stats operator +(Stats z, Stats w)
        {
            // Neither operand is changed. Sums are plain int addition, so hit_point 100 + 20 gives
            // 120, and results beyond the int range wrap in the default unchecked context.
            Stats stats = new Stats();
            stats.hit_point = z.hit_point + w.hit_point;
            stats.physical_attack = z.physical_attack + w.physical_attack;
            stats.physical_defense = z.physical_defense + w.physical_defense;
            stats.magic_attack = z.magic_attack + w.magic_attack;
            stats.magic_defense = z.magic_defense + w.magic_defense;
            stats.locomotion = z.locomotion + w.locomotion;
            return stats;
        }
    }
}
