/*
 * Gacha kinds: premium, friend, ticket and event, numbered zero to three.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ガチャの種類.
    /// </summary>
    public enum GachaType
    {
        premium_gacha,
        friend_gacha,
        ticket_gacha,
        event_gacha,
    }
}
