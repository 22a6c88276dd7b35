/*
 * Returns the application version string set in Unity's player settings.
 */
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// アプリのバンドルバージョン
    /// </summary>
    public static class BundleVersionUtil
    {
        public static string GetAppVersion()
        {
            return Application.version;
        }
    }
}
