using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// 端末(Android)の情報を取るutilメソッド
    /// </summary>
    public static class AndroidUtil
    {
        /// <summary>
        /// 起動時に渡されたカスタムスキーム(まだ処理していないもの)
        /// </summary>
        private static string customScheme = Environment.GetCommandLineArgs().FirstOrDefault(x => x.Contains("://"));

        /// <summary>
        /// データ保存先(persistentDataPath)のストレージの空き容量
        /// </summary>
        public static long AvailableDataStorageBytes
        {
            get
            {
                var path = Path.GetFullPath(Application.persistentDataPath);
                var drive = DriveInfo.GetDrives()
                    .Where(x => x.IsReady && path.StartsWith(x.RootDirectory.FullName))
                    .OrderByDescending(x => x.RootDirectory.FullName.Length)
                    .FirstOrDefault();
                return drive != null ? drive.AvailableFreeSpace : 0L;
            }
        }

        /// <summary>
        /// 起動時のカスタムスキームを取得する
        /// </summary>
        /// <param name="clear">取得後に消すか(二重処理しないため)</param>
        public static string GetCustomScheme(bool clear)
        {
            var scheme = customScheme;
            if (clear)
            {
                customScheme = null;
            }
            return scheme;
        }
    }
}
