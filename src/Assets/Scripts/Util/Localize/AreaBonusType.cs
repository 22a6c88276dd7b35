using App.Util;

namespace App.Localize
{
    /// <summary>
    /// エリア効果タイプのDB定義.
    /// </summary>
    public enum AreaBonusType
    {
        /// <summary>
        /// なし.
        /// </summary>
        [StringValue("none")]
        None = 0,

        /// <summary>
        /// ドロップ.
        /// </summary>
        [StringValue("drop")]
        Drop,

        /// <summary>
        /// 経験値.
        /// </summary>
        [StringValue("experience")]
        Experience,

        /// <summary>
        /// スタミナ.
        /// </summary>
        [StringValue("stamina")]
        Stamina,
    }
}
