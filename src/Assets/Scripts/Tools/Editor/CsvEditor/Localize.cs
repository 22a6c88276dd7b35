/*
 * Formats CSV check messages and sends them to the Unity console at the level the status selects.
 * The two detailed methods take a zero-based row and print it one-based. SimpleMessage takes the
 * file path from CsvChecker.csvPath and always logs as an error.
 */
using Tools.CsvEditor;
using UnityEngine;

namespace App.Api.NetworkModel
{
    /// <summary>
    /// CSVチェックの結果メッセージをログに出す
    /// </summary>
    public static class Localize
    {
        /// <summary>
        /// 値のエラー(ファイル、行、列、値)
        /// </summary>
        public static void ErrorMessage(string csvPath, string column, int row, string value, string message, CsvChecker.MessageStatus status = CsvChecker.MessageStatus.ERROR)
        {
            // For example, row 4 prints as "5行目"; the column comes after the line and the value is
            // shown quoted.
            Output(string.Format("{0} {1}行目 {2}: \"{3}\" {4}", csvPath, row + 1, column, value, message), status);
        }

        /// <summary>
        /// 参照キーのエラー(参照先ファイル付き)
        /// </summary>
        public static void ErrorReferenceMessage(string csvPath, string column, int row, string value, string message, string pathCsvRef, CsvChecker.MessageStatus status = CsvChecker.MessageStatus.ERROR)
        {
            // Same layout as ErrorMessage, with the referenced CSV appended in parentheses.
            Output(string.Format("{0} {1}行目 {2}: \"{3}\" {4} (参照先: {5})", csvPath, row + 1, column, value, message, pathCsvRef), status);
        }

        /// <summary>
        /// 値とメッセージだけのエラー
        /// </summary>
        public static void SimpleMessage(string value, string message)
        {
            Output(string.Format("{0}: \"{1}\" {2}", CsvChecker.csvPath, value, message), CsvChecker.MessageStatus.ERROR);
        }

        private static void Output(string text, CsvChecker.MessageStatus status)
        {
            // ERROR maps to LogError and WARNING to LogWarning; any other status falls through to
            // plain Log.
            switch (status)
            {
                case CsvChecker.MessageStatus.ERROR:
                    Debug.LogError(text);
                    break;
                case CsvChecker.MessageStatus.WARNING:
                    Debug.LogWarning(text);
                    break;
                default:
                    Debug.Log(text);
                    break;
            }
        }
    }
}
