/*
 * Passes the newest asset bundle data to the download scene.
 */
using App.Data;

namespace App.Scene.Argument
{
    sealed class DownloadSceneArgument
    {
        #region Internal Accessors

        /// <summary>
        /// APIから取得した、最新の、データ
        /// </summary>
        internal AssetBundleData LatestAssetBundleData { get; set; }

        #endregion
    }
}
