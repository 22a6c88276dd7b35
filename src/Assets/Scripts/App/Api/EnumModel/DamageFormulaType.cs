/*
 * Damage formula kinds: none at zero, then five formulas through percentage.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ダメージ計算式.
    /// </summary>
    public enum DamageFormulaType
    {
        none,
        normal,
        direct,
        direct_ignore,
        magnification_ignore,
        percentage,
    }
}
