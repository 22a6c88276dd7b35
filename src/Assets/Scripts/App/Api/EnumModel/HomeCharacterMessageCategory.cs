/*
 * Declaration order is the rotation order, so inserting a member changes how the lines cycle.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ホームキャラクターのセリフの分類（この順に巡回する）.
    /// </summary>
    public enum HomeCharacterMessageCategory
    {
        unread_info,
        not_received_gift,
        event_open,
        tips,
        etc,
    }
}
