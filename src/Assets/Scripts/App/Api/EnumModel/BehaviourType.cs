/*
 * Special skill behaviours with general at zero. Every other member also appears in AttackType but
 * with a different numeric value, so convert between the two by name, not by number.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// スペシャルスキルの挙動.
    /// </summary>
    public enum BehaviourType
    {
        general,
        wall_bound,
        enemy_bound,
        multistage_hit,
        radiation_bullet,
        straight_laser,
        slash_wave,
        explosion,
        division,
        powerup,
        ally_recovery,
        stop_bullet,
        stop_straight_laser,
        stop_cylinder_laser,
        stop_meteo,
        stop_overall,
    }
}
