/*
 * Fine-grained ability effects grouped by prefix: field utilities, invalid_ entries, damage
 * boosts, trigger_ stat increases, and per-element anti_ entries. New members go at the end to
 * keep existing numeric values unchanged.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// アビリティの小分類.
    /// </summary>
    public enum SubAbilityGroupType
    {
        attention,
        unlock,
        not_penetrate,
        night_vision,
        show_guide_line,
        clear_trap,
        anti_barrier,
        anti_magical_barrier,
        anti_warp,
        /// <summary>
        /// For physical and magical damage, the invalid_ entries come in fixed_value and percentage
        /// forms.
        /// </summary>
        invalid_debuff,
        invalid_poison,
        invalid_paralysis,
        invalid_physical_fixed_value,
        invalid_physical_percentage,
        invalid_magical_fixed_value,
        invalid_magical_percentage,
        damage_up_percentage,
        damage_up_hp_high,
        damage_up_hp_low,
        destroy_percentage,
        trigger_hp_up,
        trigger_physical_attack_up,
        trigger_magical_attack_up,
        trigger_physical_defense_up,
        trigger_magical_defense_up,
        /// <summary>
        /// Each of AttributeType's six elements, from fire to darkness in the same order, gets a
        /// percentage entry followed by a fixed_value entry.
        /// </summary>
        anti_fire_attribute_percentage,
        anti_fire_attribute_fixed_value,
        anti_water_attribute_percentage,
        anti_water_attribute_fixed_value,
        anti_tree_attribute_percentage,
        anti_tree_attribute_fixed_value,
        anti_thunder_attribute_percentage,
        anti_thunder_attribute_fixed_value,
        anti_light_attribute_percentage,
        anti_light_attribute_fixed_value,
        anti_darkness_attribute_percentage,
        anti_darkness_attribute_fixed_value,
    }
}
