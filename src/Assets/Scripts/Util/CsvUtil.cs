/*
 * Reads a CSV text asset from Resources into rows of column strings. LoadCsvAsArray normalizes
 * line endings and drops empty lines, and SplitLine parses each line with double-quote handling. A
 * quoted field cannot span lines, because the text is split into lines before any quote is
 * examined.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// Resources下のCSVを読み込むutilメソッド
    /// </summary>
    public static class CsvUtil
    {
        /// <summary>
        /// CSVを行ごとの列配列として読み込む。ファイルがない場合は空の配列
        /// </summary>
        /// <param name="path">Resourcesからのパス(拡張子なし)</param>
        /// <param name="skipHeader">1行目(列名)を飛ばすか</param>
        public static string[][] LoadCsvAsArray(string path, bool skipHeader = false)
        {
            var textAsset = Resources.Load<TextAsset>(path);
            var rows = new List<string[]>();
            if (textAsset == null)
            {
                return rows.ToArray();
            }
            // \r\n is replaced before a lone \r, so Windows, old Mac and Unix endings each become
            // exactly one \n.
            var lines = textAsset.text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            // The header skip counts the first physical line, even when that line is empty.
            for (int i = skipHeader ? 1 : 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    rows.Add(SplitLine(lines[i]));
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// 1行をカンマで分割する("で囲まれた値はカンマを含められる、"" は " 1文字)
        /// </summary>
        private static string[] SplitLine(string line)
        {
            var columns = new List<string>();
            var column = new StringBuilder();
            var quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                var c = line[i];
                // Inside quotes a doubled quote becomes one literal quote; any other quote only
                // toggles quoted mode and is dropped, so a,"b,c","d""e" splits into a, then b,c,
                // then d"e.
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    column.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    columns.Add(column.ToString());
                    // Setting Length to 0 empties the builder for the next column.
                    column.Length = 0;
                }
                else
                {
                    column.Append(c);
                }
            }
            // The last column is added after the loop, so a trailing comma gives a final empty
            // column: "a," becomes a and "".
            columns.Add(column.ToString());
            return columns.ToArray();
        }
    }
}
