namespace App.Api.EnumModel
{
    /// <summary>
    /// Tipsのカテゴリ.
    /// </summary>
    public enum TipsCategory
    {
        /// <summary>
        /// all is the sole member, with value 0, which is also the default.
        /// </summary>
        all,
    }
}
