namespace App.Scene.Battle.Combat
{
    /// <summary>
    /// ヘイトが上下する要因.
    /// どのような要因で上がり方、下がり方をするのか.
    /// </summary>
    public enum HateTypes
    {
        /// <summary>
        /// Numbering runs 0 to 7 straight through; the blank-line groups do not skip values.
        /// </summary>
        Collision,      // 衝突
        HitEnemy,       // 攻撃ヒット
        Hp,             // HP回復/ダメージ

        ClearState,     // 状態異常解除
        Buff,           // バフ
        Debuff,         // デバフ

        ClearBuff,      // バフ解除

        BreakAbility,   // アビリティ破壊
    }
}
