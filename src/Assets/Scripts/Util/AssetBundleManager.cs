using UnityEngine;
using System.IO;

using System;
using System.Linq;

using UniRx;
using App.Data;

namespace App.Manager
{

    public static class AssetBundleManager
    {
        /// <summary>
        /// ファイルを保存する
        /// </summary>
        public static void SaveItem(AssetBundleTypes type, string itemName, byte[] bytes)
        {
            // ディレクトリがなければ作成
            CreateDirectoryIfNeed(GetSaveDirectoryPath(type));

            // バイナリ保存
            File.WriteAllBytes(GetSaveFilePath(type, itemName), bytes);
        }

        /// <summary>
        /// アイテムを1個消す
        /// </summary>
        public static void DeleteItem(AssetBundleTypes type, string itemName)
        {
            string path = GetSaveFilePath(type, itemName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            //　ディレクトリの中身がもうからだったら、ディレクトリを削除する
            string dirPath = GetSaveDirectoryPath(type);
            // Directory.GetFiles lists only top-level files, so a folder holding only subfolders
            // also counts as empty and is removed with them.
            if (Directory.Exists(dirPath) && Directory.GetFiles(dirPath).Count() == 0)
            {
                Directory.Delete(dirPath, true);
            }
        }

        /// <summary>
        /// アイテムを全部消す
        /// </summary>
        public static void DeleteAllItems()
        {
            string dirPath = GetSaveDirectoryRootPath();
            if (Directory.Exists(dirPath))
            {
                Directory.Delete(dirPath, true);
            }
        }

        /// <summary>
        /// 非同期でアイテムを取得する
        /// </summary>
        public static void GetItemAsync<T>(AssetBundleTypes type, string itemName, string name, Action<T> completion) where T : UnityEngine.Object
        {
            // ローカルから取得
            LoadAssetAsync<T>(GetSaveFilePath(type, itemName), name, completion);
        }

        #region 保存周りのメソッド
        /// <summary>
        /// 保存先ルートディレクトリのパスを返却する
        /// </summary>
        private static string GetSaveDirectoryRootPath()
        {
            // All saved bundles live under this root, which DeleteAllItems removes in one
            // recursive call.
            return Application.persistentDataPath + "/downloaded/";
        }

        /// <summary>
        /// 保存用ディレクトリのパスを取得する
        /// </summary>
        private static string GetSaveDirectoryPath(AssetBundleTypes type)
        {
            return GetSaveDirectoryRootPath() + type.StringValue() + "/";
        }

        /// <summary>
        /// 保存用ファイルのパスを取得する
        /// </summary>
        private static string GetSaveFilePath(AssetBundleTypes type, string name)
        {
            return GetSaveDirectoryPath(type) + name;
        }

        private static void CreateDirectoryIfNeed(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);

                // Blocks the calling thread, polling every 100 ms until the new directory is
                // reported as existing.
                while (!Directory.Exists(dir))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
        #endregion

        #region 非同期読み込み

        /// <summary>
        /// セーブしておいたファイル非同期読み込み
        /// </summary>
        public static void LoadAssetAsync<T>(string url, string name, Action<T> completion) where T : UnityEngine.Object
        {
            var obs = ObservableWWW.GetWWW("file://" + url).Timeout(TimeSpan.FromSeconds(30));
            // Assigned only after Subscribe returns, so both callbacks check for null in case they
            // run before the assignment.
            IDisposable requestSub = null; // crash回避策
            requestSub = obs.Subscribe(www =>
            {
                if (requestSub != null)
                {
                    requestSub.Dispose();
                }

                var bundle = www.assetBundle;
                var asset = bundle.LoadAsset<T>(name);
                // Unload(false) frees the bundle but keeps assets already loaded from it, so the
                // returned asset stays usable; LoadAsset gives null if no asset of that name and
                // type exists.
                bundle.Unload(false);
                completion(asset);

                www.Dispose();

            }, error =>
            {
                if (requestSub != null)
                {
                    requestSub.Dispose();
                }

                // Errors and timeouts report null through the same callback, so completion must
                // handle a null asset.
                completion(null);
            });
        }

        #endregion

    }
}
