/*
 * Elemental attributes: none at zero, then six elements, with unit and invalid last.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 属性.
    /// </summary>
    public enum AttributeType
    {
        none,
        fire,
        water,
        tree,
        thunder,
        light,
        darkness,
        unit,
        invalid,
    }
}
