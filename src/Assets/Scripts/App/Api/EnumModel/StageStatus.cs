/*
 * Stage progress states, from new_stage at zero to completed at three.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ステージの状態.
    /// </summary>
    public enum StageStatus
    {
        new_stage,
        not_cleared,
        cleared,
        completed,
    }
}
