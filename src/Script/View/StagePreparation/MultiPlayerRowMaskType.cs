/*
 * Mask kinds pinned from 0 to 3; None, at 0, is the default.
 */
namespace App.View.StagePreparation
{
    /// <summary>
    /// マルチプレイ時に表示するマスクの種類.
    /// </summary>
    internal enum MultiPlayerRowMaskType
    {
        None = 0,
        Wanted = 1,
        DeckSelect = 2,
        Hide = 3
    }
}
