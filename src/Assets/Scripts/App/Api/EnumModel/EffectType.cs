/*
 * Effect kinds. BattleTypes uses none, at value zero, for both its destroy and collision None
 * keys.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// エフェクトの種類（0 はなし）.
    /// </summary>
    public enum EffectType
    {
        none,
        general_destroy,
        general_pick_item,
        invalid_special_state,
        eff_tunk_guard_physical,
        eff_tunk_guard_magical,
    }
}
