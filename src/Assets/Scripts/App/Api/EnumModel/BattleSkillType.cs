/*
 * Battle skill effects in groups: ailments, recovery and revive, hate control, HP-based damage
 * boosts, attribute grants, ailment clears, and buff_up/buff_down pairs for each stat.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// バトルスキルの種類.
    /// </summary>
    public enum BattleSkillType
    {
        poison,
        paralysis,
        skill_sealed,
        ability_sealed,
        delay,
        recovery,
        revive,
        blast_off,
        hate_attack,
        hate_anchor,
        hate_suppressed,
        damage_up_hp_high,
        damage_up_hp_low,
        /// <summary>
        /// The grant_ entries follow the same element order as AttributeType, from fire to
        /// darkness.
        /// </summary>
        grant_fire,
        grant_water,
        grant_tree,
        grant_thunder,
        grant_light,
        grant_darkness,
        /// <summary>
        /// Each clear_ entry matches one ailment above, from poison to ability_sealed, in the same
        /// order.
        /// </summary>
        clear_poison,
        clear_paralysis,
        clear_skill_sealed,
        clear_ability_sealed,
        buff_up_physical_attack,
        buff_down_physical_attack,
        buff_up_magical_attack,
        buff_down_magical_attack,
        buff_up_physical_defense,
        buff_down_physical_defense,
        buff_up_magical_defense,
        buff_down_magical_defense,
        buff_up_locomotion,
        buff_down_locomotion,
    }
}
