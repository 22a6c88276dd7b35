/*
 * Six list views with explicit values 0 to 5, which stay fixed if lines are reordered.
 */
namespace App.View.Character.Common
{
    /// <summary>
    /// キャラ一覧タイプ.
    /// </summary>
    internal enum CharacterListViewType
    {
        Box = 0,
        DeckEdit = 1,
        JobChangeBase = 2,
        Sell = 3,
        SynthesisBase = 4,
        SynthesisMaterial = 5,
    }
}
