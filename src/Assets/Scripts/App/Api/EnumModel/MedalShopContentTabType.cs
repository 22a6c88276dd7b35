/*
 * Product tabs inside the medal shop, with character first at zero.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// メダルショップの商品タブ.
    /// </summary>
    public enum MedalShopContentTabType
    {
        character,
        material,
        ticket,
        other,
    }
}
