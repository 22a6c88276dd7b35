/*
 * Solo is 0 and Multi 1; a new field defaults to Solo.
 */
namespace App.View.Control
{
    /// <summary>
    /// バトルを始めるときに、ソロ用のデータ設定を行うか、マルチ用のデータ設定を行うか決めるフラグを持ちます。
    /// </summary>
    internal enum BattlePlayMode
    {
        Solo = 0,
        Multi = 1
    }
}
