using App.Util;

namespace App.Define.Resource
{
    /// <summary>
    /// 各ディレクトリパス定義.
    /// </summary>
    /// <remarks>
    /// "Resources"ディレクトリまでのパスは除く.
    /// </remarks>
    public enum DirectoryPath
    {
        /// <summary>
        /// キャラクター再生プレハブ（Animator含む）.
        /// </summary>
        [StringValue("Animator/")]
        CharacterAnimator,

        /// <summary>
        /// BGM.
        /// </summary>
        [StringValue("Sound/Bgm/")]
        BGM,

        /// <summary>
        /// SE.
        /// </summary>
        [StringValue("Sound/Se/")]
        SE,

        /// <summary>
        /// ジングル.
        /// </summary>
        [StringValue("Sound/Jingle/")]
        Jingle,

        /// <summary>
        /// テクスチャ.
        /// </summary>
        [StringValue("Texture/")]
        Texture,

        /// <summary>
        /// テキスト.
        /// </summary>
        [StringValue("Text/")]
        Text,

        /// <summary>
        /// フォント.
        /// </summary>
        [StringValue("Font/")]
        Font,

        /// <summary>
        /// マテリアル.
        /// </summary>
        [StringValue("Material/")]
        Material,

        /// <summary>
        /// DLしたテクスチャ.
        /// </summary>
        [StringValue("Texture/Download/")]
        DownloadTexture,
    }
}
