/*
 * Holds one row of battle damage constants parsed from CSV and writes it back out in the same
 * column order.
 */
using App.Define.Resource;
using System;

namespace App.Data.Master
{
    /// <summary>
    /// 攻撃計算定数マスタ
    /// </summary>
    public class BattleDamageConstantsMaster : Base.MasterBase
    {
        public string key;
        public float critical_damage;
        public float back_damage;
        public float weak_point_damage;
        public float time_damage_penetration;
        public int swing_width_min;
        public int swing_width_max;
        public float min_damage_percentage;

        /// <summary>
        /// The parameterless form leaves the key as an empty string, not null, and every number at
        /// zero.
        /// </summary>
        public BattleDamageConstantsMaster() {
            key = String.Empty;
        }

        /// <summary>
        /// Expects at least eight columns: column 0 is the key, and columns 1 to 7 fill the
        /// remaining fields in declaration order, two as ints and the rest as floats.
        /// </summary>
        public BattleDamageConstantsMaster(string[] csv) : base(csv)
        {
            // Records which CSV file this row came from, taken from the enum's StringValue.
            this.csvFiles = CsvFilePath.BattleDamageConstants.StringValue();

            key = csv[0];
            critical_damage = CastToFloat(csv[1]);
            back_damage = CastToFloat(csv[2]);
            weak_point_damage = CastToFloat(csv[3]);
            time_damage_penetration = CastToFloat(csv[4]);
            swing_width_min = CastToInt(csv[5]);
            swing_width_max = CastToInt(csv[6]);
            min_damage_percentage = CastToFloat(csv[7]);
        }

        /// <summary>
        /// Emits eight values in the constructor's column order. Floats use ToString with the
        /// current culture.
        /// </summary>
        public override string[] GenerateCsvData() {
            return new string[]{
                key,
                critical_damage.ToString(),
                back_damage.ToString(),
                weak_point_damage.ToString(),
                time_damage_penetration.ToString(),
                swing_width_min.ToString(),
                swing_width_max.ToString(),
                min_damage_percentage.ToString()
            };
        }
    }
}
