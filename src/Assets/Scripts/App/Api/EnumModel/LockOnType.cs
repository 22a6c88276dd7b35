namespace App.Api.EnumModel
{
    /// <summary>
    /// ロックオンの種類.
    /// </summary>
    public enum LockOnType
    {
        /// <summary>
        /// none is 0, so an unset value means no lock-on.
        /// </summary>
        none,
        first_attack,
    }
}
