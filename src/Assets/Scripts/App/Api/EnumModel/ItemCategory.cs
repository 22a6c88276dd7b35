/*
 * Item categories, from medal at zero through friend_point at five.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// アイテムのカテゴリ.
    /// </summary>
    public enum ItemCategory
    {
        medal,
        proof,
        crystal,
        jewel,
        book,
        friend_point,
    }
}
