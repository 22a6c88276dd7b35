/*
 * Six ActionSkip cases; TouchScreen is 0, the default value.
 */
namespace App.Scene.Battle.UI.Tutorial
{
    public enum ActionSkip
    {
        TouchScreen,
        TouchBattleSkill,
        TouchSpecialSkill,
        PullPlayer,
        PassTurn,
        EnemyCollided
    }
}
