/*
 * Lists attack kinds as lowercase snake_case names, from normal at zero to stop_overall at the
 * end. A run of stop_ entries closes the list.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 攻撃の種類.
    /// </summary>
    public enum AttackType
    {
        normal,
        multiple_target,
        multistage_hit,
        explosion,
        bomb,
        division,
        giant,
        lightning,
        tornado,
        slash_wave,
        slash_turn,
        radiation_bullet,
        straight_laser,
        cylinder_laser,
        cone_laser,
        wall_bound,
        enemy_bound,
        ally_recovery,
        powerup,
        battle_skill,
        show_magic_gimmick,
        stop_bullet,
        stop_straight_laser,
        stop_cylinder_laser,
        stop_meteo,
        stop_overall,
    }
}
