/*
 * Kinds a present can hold: acard, item or weapon.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// プレゼントの種類.
    /// </summary>
    public enum GiftObjectType
    {
        acard,
        item,
        weapon,
    }
}
