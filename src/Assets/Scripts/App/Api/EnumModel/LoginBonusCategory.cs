namespace App.Api.EnumModel
{
    /// <summary>
    /// ログインボーナスの種類.
    /// </summary>
    public enum LoginBonusCategory
    {
        /// <summary>
        /// This is the only member, so it is 0 and the default value maps to it.
        /// </summary>
        NORMAL,
    }
}
