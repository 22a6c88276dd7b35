/*
 * Helpers for API traffic: the device OS text, a random 16-character client code, and salted
 * SHA-256 hashing. StretchedHash feeds SaltedHash's output back into it StretchCount times, so
 * each round hashes the salt plus the previous round's hex string.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// API通信用のutilメソッド
    /// </summary>
    public static class APIUtil
    {
        private const string Salt = "MONSUM_API_SALT_PLACEHOLDER";

        private const int StretchCount = 16;

        private const int ClientCodeLength = 16;

        /// <summary>
        /// 端末のOS情報
        /// </summary>
        public static string OperatingSystemInfo
        {
            get { return SystemInfo.operatingSystem; }
        }

        /// <summary>
        /// 引き継ぎ用のクライアントコードを生成する
        /// </summary>
        public static string GenerateClientCode()
        {
            return RandomUtil.GenerateRandomString(ClientCodeLength);
        }

        /// <summary>
        /// ソルトを付けたSHA-256(16進小文字)
        /// </summary>
        public static string SaltedHash(string value)
        {
            using (var sha256 = new SHA256Managed())
            {
                // The salt is prepended and the whole string encoded as UTF-8; the output is
                // always 64 lowercase hex characters (32 bytes, two digits each).
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(Salt + value));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// ソルト付きハッシュをStretchCount回繰り返したもの
        /// </summary>
        public static string StretchedHash(string value)
        {
            // With StretchCount at 16 the input is hashed 16 times; changing the count or the salt
            // changes every result.
            for (int i = 0; i < StretchCount; i++)
            {
                value = SaltedHash(value);
            }
            return value;
        }
    }
}
