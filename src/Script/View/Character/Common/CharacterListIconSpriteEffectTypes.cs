namespace App.View.Character.Common
{
    /// <summary>
    /// キャラリスト表示エフェクト.
    /// </summary>
    internal enum CharacterListIconSpriteEffectTypes
    {
        /// <summary>
        /// アビリティ開放対象のキャラを表示.
        /// </summary>
        [StringValue("abi_rele_1")]
        PotentialReleasingTarget,

        /// <summary>
        /// 開放用アビリティ.
        /// </summary>
        [StringValue("abi_rele_2")]
        PotentialReleasingFixed,
    }
}
