/*
 * Writes one line with a fixed prefix to the Unity log, at the log level chosen by status.
 */
using UnityEngine;

namespace Tools.StageCreator
{
    /// <summary>
    /// ステージ作成ツールのチェック結果をログに出す.
    /// </summary>
    public static class StageToolMessage
    {
        public enum MessageStatus
        {
            OK,
            WARNING,
            ERROR,
        }

        public static void PrintMessage(MessageStatus status, string message, string value, string detail)
        {
            // Null arguments format as empty text, and TrimEnd drops the trailing space; e.g.
            // ("Missing ", "enemy", "") gives "[StageTool] Missing enemy".
            string text = string.Format("[StageTool] {0}{1} {2}", message, value, detail).TrimEnd();
            switch (status)
            {
                case MessageStatus.ERROR:
                    Debug.LogError(text);
                    break;
                case MessageStatus.WARNING:
                    Debug.LogWarning(text);
                    break;
                // OK, and any value not listed, logs as plain info.
                default:
                    Debug.Log(text);
                    break;
            }
        }
    }
}
