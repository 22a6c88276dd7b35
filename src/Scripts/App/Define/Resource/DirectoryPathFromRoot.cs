using App.Util;

namespace App.Define.Resource
{
    /// <summary>
    /// 各ディレクトリパス定義.
    /// </summary>
    /// <remarks>
    /// Assetsディレクトリより下のパスを定義する.
    /// </remarks>
    public enum DirectoryPathFromRoot
    {
        /// <summary>
        /// BGMプレハブ.
        /// </summary>
        [StringValue("Assets/Resources/Sound/Bgm/")]
        BGM = 0,

        /// <summary>
        /// SEプレハブ.
        /// </summary>
        [StringValue("Assets/Resources/Sound/Se/")]
        SE,

        /// <summary>
        /// ジングルプレハブ.
        /// </summary>
        [StringValue("Assets/Resources/Sound/Jingle/")]
        Jingle,

        /// <summary>
        /// サウンド関連のゲームオブジェクトプレハブ.
        /// </summary>
        [StringValue("Assets/Resources/Prefab/Sound/")]
        SoundObjects,

        /// <summary>
        /// ステージの敵配置情報
        /// </summary>
        [StringValue("Assets/Resources/Csv/StageEnemies/")]
        StageEnemy,

        /// <summary>
        /// ステージのPlayer配置情報
        /// </summary>
        [StringValue("Assets/Resources/Csv/StagePlayers/")]
        StagePlayer,
    }
}
