/*
 * Parses CSV cell text with the invariant culture into ints, floats, booleans and key arrays,
 * returning defaults instead of throwing on bad input. CalculateStat interpolates a level-based
 * stat between two such cells.
 */
using System;
using System.Globalization;
using System.Linq;

namespace App.Util
{
    /// <summary>
    /// CSVの値をドメインモデルの型に変換するutilメソッド
    /// </summary>
    public static class DomainModelUtils
    {
        /// <summary>
        /// ステータスが最大値になるレベル
        /// </summary>
        private const int StatMaxLevel = 99;

        private static readonly string[] NoKeys = new string[0];

        public static int CastToInt(this string value)
        {
            int result;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            // Text that is not an integer falls back to a float parse and truncates, so "3.9"
            // gives 3 and unparsable text gives 0.
            return (int)CastToFloat(value);
        }

        public static float CastToFloat(this string value)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
        }

        /// <summary>
        /// "1"/"true"をtrueとして返す
        /// </summary>
        public static bool CastToBoolean(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            value = value.Trim();
            // Only "1" and a case-insensitive "true" count after trimming; "yes" or "2" give
            // false.
            return value == "1" || string.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// "|"区切りのキーを配列にする
        /// </summary>
        public static string[] SplitKeys(string keys)
        {
            // Null or empty input returns the shared empty array. Each key is trimmed, but empty
            // pieces stay, e.g. "a| |b" gives a, "", b; RemoveNoneEmpty drops them.
            return string.IsNullOrEmpty(keys) ? NoKeys : keys.Split('|').Select(x => x.Trim()).ToArray();
        }

        /// <summary>
        /// 空のキーを取り除く
        /// </summary>
        public static string[] RemoveNoneEmpty(string[] keys)
        {
            return keys == null ? NoKeys : keys.Where(x => !string.IsNullOrEmpty(x)).ToArray();
        }

        /// <summary>
        /// レベル1で最小値、StatMaxLevelで最大値になるステータスを計算する
        /// </summary>
        public static int CalculateStat(int level, string min, string max)
        {
            var minValue = CastToFloat(min);
            var maxValue = CastToFloat(max);
            // The level is clamped to 1..99 and mapped onto 0..1. Example: level 50 with min "100"
            // and max "1080" gives rate 49/98 = 0.5 and stat 590. Math.Round sends halves to the
            // even integer.
            var rate = (float)(Math.Min(Math.Max(level, 1), StatMaxLevel) - 1) / (StatMaxLevel - 1);
            return (int)Math.Round(minValue + (maxValue - minValue) * rate);
        }
    }
}
