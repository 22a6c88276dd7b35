/*
 * Reads Android device state: the free space on the volume holding persistentDataPath, and the
 * data string of the intent that started the activity, through JNI calls on
 * UnityPlayer.currentActivity.
 */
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
        /// データ保存先(persistentDataPath)のストレージの空き容量
        /// </summary>
        public static long AvailableDataStorageBytes
        {
            get
            {
                var path = Path.GetFullPath(Application.persistentDataPath);
                // Drives are matched by path prefix and the longest root wins, so a mount such as
                // /storage/emulated/0 is chosen over "/", which also prefixes the path; with no
                // match the answer is 0.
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
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var intent = activity.Call<AndroidJavaObject>("getIntent"))
            {
                var scheme = intent.Call<string>("getDataString");
                // Replacing the activity's intent with an empty one makes a later call get null
                // from getDataString, so the same link is not handled twice.
                if (clear)
                {
                    activity.Call("setIntent", new AndroidJavaObject("android.content.Intent"));
                }
                return scheme;
            }
        }
    }
}
