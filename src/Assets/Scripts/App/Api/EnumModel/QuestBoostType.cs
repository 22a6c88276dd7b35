/*
 * Declaration order is display order, so exp is shown first, at zero.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// クエストブーストの種類（並び順は表示順）.
    /// </summary>
    public enum QuestBoostType
    {
        exp,
        reward,
        stamina,
        fairyGuerrilla,
    }
}
