/*
 * Potential kinds: six stat increases in a different order from StatusType, then a skill count
 * increase and a turn reduction.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ポテンシャルの種類.
    /// </summary>
    public enum PotentialKindTypes
    {
        hit_point_up,
        physical_attack_up,
        physical_defense_up,
        magic_attack_up,
        magic_defense_up,
        locomotion_up,
        battle_skill_count_up,
        special_skill_turn_down,
    }
}
