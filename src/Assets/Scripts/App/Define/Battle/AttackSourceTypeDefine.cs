namespace App.Define.Battle
{
    /// <summary>
    /// 攻撃の発生元タイプ定義.
    /// </summary>
    public enum AttackSourceType
    {
        /// <summary>
        /// 通常攻撃.
        /// </summary>
        normal,

        /// <summary>
        /// 連携ボタン攻撃.
        /// </summary>
        combo,

        /// <summary>
        /// スキル攻撃.
        /// </summary>
        special,

        /// <summary>
        /// 敵からの攻撃.
        /// </summary>
        enemy
    }
}
