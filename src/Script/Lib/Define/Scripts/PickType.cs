namespace App.Scene.Battle.Stage
{
    public enum PickType
    {
        /// <summary>
        /// Implicit values from 0 in order; hp is the default value.
        /// </summary>
        hp, // HP回復
        mp, // MP回復
        skill_recover, // バトルスキルリチャージ
        treasure, // 宝箱
    }
}
