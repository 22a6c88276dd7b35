/*
 * Random values for use outside battle. A single shared, unseeded System.Random serves the
 * weighted bools and integer ranges, while GenerateRandomString draws each character from a
 * cryptographic generator.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace App.Util
{
    /// <summary>
    /// ランダム系のutilメソッド、戦闘中のランダムはMonsumUtilクラスで行う
    /// </summary>
    public static class RandomUtil
    {
        /// <summary>
        /// One static instance, so every call draws from one sequence; System.Random is not
        /// thread-safe.
        /// </summary>
        private static readonly System.Random rnd = new System.Random();

        /// <summary>
        /// trueweightの確率でbool値を返す
        /// </summary>
        public static bool GenerateRandomBool (int trueWeight = 50)
        {
            //値の生成
            var wkRate = rnd.Next(1, 101);
            // The draw is 1 to 100, so trueWeight 30 is true for 30 of the 100 values; 0 or less
            // is never true and 100 or more is always true.
            return wkRate <= trueWeight;
        }

        /// <summary>
        /// 単純なランダムを返すメソッド
        /// </summary>
        /// <param name="max">Max.</param>
        public static int GetRandom(int max)
        {
            return rnd.Next(max);
        }

        public static int GetRandom(int min, int max)
        {
            return rnd.Next(min, max);
        }


        /// <summary>
        /// 指定した文字数のランダム文字列生成
        /// </summary>
        public static string GenerateRandomString(int length)
        {
            const string availableChars = "0123456789abcdefghijklmnopqrstuvwxyz";

            var builder = new StringBuilder(length);

            var rng = new RNGCryptoServiceProvider();
            {
                var buffer = new byte[4];
                Enumerable.Range(0, length).ForEach(_ =>
                {
                    rng.GetBytes(buffer);
                    // Four random bytes read as an unsigned integer, taken modulo 36, pick one of
                    // the digits or lowercase letters.
                    var index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)availableChars.Length);
                    var nextChar = availableChars[index];
                    builder.Append(nextChar);
                });
            }

            return builder.ToString();
        }
    }
}
