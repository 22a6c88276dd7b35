/*
 * Damage categories: physical is zero, magical is one, unit is two.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ダメージの種類.
    /// </summary>
    public enum DamageType
    {
        physical,
        magical,
        unit,
    }
}
