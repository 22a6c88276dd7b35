namespace App.View.Shop
{
    /// <summary>
    /// ユーザーの年齢.
    /// </summary>
    public enum AgeType
    {
        /// <summary>
        /// Values rise with age, so a comparison such as &gt;= Young holds for Young and Adult.
        /// </summary>
        Child = 0,          // 保護者の同意要
        Young = 1,          // 未成年
        Adult = 2,          // 親権持ちの成人(18歳以上)
    }
}
