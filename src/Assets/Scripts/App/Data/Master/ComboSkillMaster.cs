/*
 * Holds one combo skill row of eight CSV columns and writes it back in the same order.
 */
using App.Define.Resource;
using System;

namespace App.Data.Master
{
    /// <summary>
    /// コンボスキルマスタ
    /// </summary>
    public class ComboSkillMaster : Base.MasterBase
    {
        public string key;
        public string name;
        public string attack_key;
        public int attack_count;
        public string lock_on_key;
        public string combo_skill_key;
        public float time_next_attack;
        public int attack_count_per_time;

        /// <summary>
        /// String fields default to empty, and the three numeric fields stay at zero.
        /// </summary>
        public ComboSkillMaster() {
            key = String.Empty;
            name = String.Empty;
            attack_key = String.Empty;
            lock_on_key = String.Empty;
            combo_skill_key = String.Empty;
        }

        /// <summary>
        /// Columns 0 to 2 are copied as they are; 3 and 7 are parsed as ints, 6 as a float, and 4
        /// and 5 go through CastToString.
        /// </summary>
        public ComboSkillMaster(string[] csv) : base(csv)
        {
            this.csvFiles = CsvFilePath.ComboSkills.StringValue();

            key = csv[0];
            name = csv[1];
            attack_key = csv[2];
            attack_count = CastToInt(csv[3]);
            lock_on_key = CastToString(csv[4]);
            combo_skill_key = CastToString(csv[5]);
            time_next_attack = CastToFloat(csv[6]);
            attack_count_per_time = CastToInt(csv[7]);
        }

        /// <summary>
        /// This order must match the constructor's column indices, so that a written row reads back
        /// into the same fields.
        /// </summary>
        public override string[] GenerateCsvData() {
            return new string[]{
                key,
                name,
                attack_key,
                attack_count.ToString(),
                lock_on_key,
                combo_skill_key,
                time_next_attack.ToString(),
                attack_count_per_time.ToString()
            };
        }
    }
}
