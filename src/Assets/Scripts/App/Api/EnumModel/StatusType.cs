/*
 * Declaration order is display order, from hit_point at zero to locomotion at five.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ステータスの種類（並び順は表示順）.
    /// </summary>
    public enum StatusType
    {
        hit_point,
        physic_attack,
        magic_attack,
        physic_defense,
        magic_defense,
        locomotion,
    }
}
