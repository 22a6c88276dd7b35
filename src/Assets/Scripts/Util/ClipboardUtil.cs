/*
 * Copies text to the system clipboard through Unity's GUIUtility.systemCopyBuffer.
 */
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// クリップボードのutilメソッド
    /// </summary>
    public static class ClipboardUtil
    {
        public static void PutClipboard(string value)
        {
            GUIUtility.systemCopyBuffer = value;
        }
    }
}
