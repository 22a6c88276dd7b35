/*
 * Top-level medal shop tabs: normal, limited and sp_event, numbered zero to two.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// メダルショップのタブ.
    /// </summary>
    public enum MedalShopTabType
    {
        normal,
        limited,
        sp_event,
    }
}
