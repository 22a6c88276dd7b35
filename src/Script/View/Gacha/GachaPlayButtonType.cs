/*
 * Play-button actions: Once is 0, the default; Continuous is 1.
 */
namespace App.View.Gacha
{
    /// <summary>
    /// ガチャのプレイボタンのアクションのタイプ.
    /// </summary>
    internal enum GachaPlayButtonType
    {
        Once = 0,
        Continuous = 1
    }
}
