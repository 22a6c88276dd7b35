/*
 * Attaches the path strings of the battle stage tool to enum members through StringValue
 * attributes.
 */
using App.Util;

namespace App.Define.Resource
{
    /// <summary>
    /// バトルステージ作成ツール関連のパス定義.
    /// </summary>
    public enum StageToolPath
    {
        /// <summary>
        /// ステージの配置情報が格納されているフォルダ.
        /// </summary>
        [StringValue("/Resources/Json/Stages/")]
        StageFolder = 0,
        /// <summary>
        /// Unlike StageFolder, this path begins with Assets and has no leading slash.
        /// </summary>
        [StringValue("Assets/Resources/Prefab/Battle/Stage/")]
        ResourcesTool,
    }
}
