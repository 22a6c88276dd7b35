/*
 * Reads file names from a single folder level through DirectoryInfo, without looking into
 * subfolders. It can list names filtered by extension with that extension removed, list every name
 * cut at its first dot, or check whether any file's base name equals a given name.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace App.Util
{
    /// <summary>
    /// ファイルに関連したUtilメソッド
    /// </summary>
    public static class MonSumFileUtils
    {

        /// <summary>
        /// 任意のフォルダの中にある任意の拡張子のファイル名を全て取得
        /// </summary>
        /// <param name="path">任意のパス</param>
        /// <param name="ext">任意の拡張子</param>
        /// <param name="ignoreWord">指定すると、その文字が含まれているファイルを除外します</param>
        public static string[] GetFilesName(string path , string ext, string ignoreWord = "")
        {
            // １：指定したフォルダから任意のファイル全てを取得
            var info = new DirectoryInfo(path);
            // ext is given without the dot, e.g. "csv" makes the pattern "*.csv".
            var dirInfo = info.GetFiles("*." + ext);

            var fileNames = new List<string>();

            //２：取得したファイルを1ファイルずつ呼び出し
            dirInfo.Where(x => string.IsNullOrEmpty(ignoreWord) || !x.Name.Contains(ignoreWord))
                .ForEach(x =>
                {
                    var fileName = x.Name;
                    // Replace removes every occurrence of ".ext", not only the last one, so
                    // "a.csv.csv" becomes "a".
                    fileNames.Add(fileName.Replace("." + ext, string.Empty));
                });

            return fileNames.ToArray();
        }

        /// <summary>
        /// 指定したフォルダ内のファイル名（拡張子を除く）を全て取得
        /// </summary>
        /// <param name="path">任意のパス</param>
        public static string[] GetChildFileNames(string path)
        {
            var info = new DirectoryInfo(path);
            var dirInfo = info.GetFiles();
            var fileNames = new string[dirInfo.Length];

            for (int i = 0; i < fileNames.Length ; i++)
            {
                // Split keeps only the text before the first dot, so "unit.prefab.meta" gives
                // "unit" and several files can map to the same name.
                fileNames[i] = dirInfo[i].Name.Split('.')[0];
            }
            return fileNames;
        }

        /// <summary>
        /// 指定したフォルダの中に指定したファイル名があるかどうか
        /// </summary>
        public static bool HasFileName(string path, string fileName)
        {
            var info = new DirectoryInfo(path);
            var dirInfo = info.GetFiles();

            foreach (var file in dirInfo)
            {
                // Same cut as GetChildFileNames, so "unit" matches "unit.prefab"; the comparison
                // is case-sensitive.
                var wkFileName = file.Name.Split('.')[0];
                if (wkFileName == fileName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
