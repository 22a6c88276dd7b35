/*
 * Eight cases: EnemyFocus is 0, the default; None comes last, at 7.
 */
namespace App.Scene.Battle.UI.Tutorial
{
    public enum EffectType
    {
        EnemyFocus,
        PlayerPullFocus,
        BattleSkillFocus,
        SpecialSkillFocus,
        EnemyAttackFocus,
        EnemyHateFocus,
        PlayerHateFocus,
        None
    }
}
