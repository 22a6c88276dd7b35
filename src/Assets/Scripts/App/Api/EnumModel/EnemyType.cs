namespace App.Api.EnumModel
{
    /// <summary>
    /// 敵の種類.
    /// </summary>
    public enum EnemyType
    {
        /// <summary>
        /// normal is 0, so an unset EnemyType counts as normal, not boss.
        /// </summary>
        normal,
        boss,
    }
}
