/*
 * Three states for a one-time reward, from not_achieve through achieved.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 一度きりの報酬の状態.
    /// </summary>
    public enum OnceDropItemStatus
    {
        not_achieve,
        achieve,
        achieved,
    }
}
