/*
 * Combo skill attack patterns: ten members, from bullet at zero to random at nine.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 連携スキルの種類.
    /// </summary>
    public enum ComboSkillType
    {
        bullet,
        bullet_360,
        laser,
        cross_laser,
        cross_bomb,
        explosion,
        slash_wave,
        slashing,
        tornado,
        random,
    }
}
