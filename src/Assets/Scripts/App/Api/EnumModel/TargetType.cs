namespace App.Api.EnumModel
{
    /// <summary>
    /// スキルの対象.
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// self_target is 0, so an unset TargetType means the skill targets itself.
        /// </summary>
        self_target,
        collide_companion,
        collide_companion_and_self,
        all_companion,
        random_companion,
        all_enemy,
        random_enemy,
        player_hp,
    }
}
