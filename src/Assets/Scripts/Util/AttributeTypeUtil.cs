/*
 * Builds a sprite name from the enum member's name, e.g. AttributeType.fire gives
 * "attribute_fire".
 */
using App.Api.EnumModel;

namespace App.Util
{
    /// <summary>
    /// 属性のutilメソッド
    /// </summary>
    public static class AttributeTypeUtil
    {
        /// <summary>
        /// 属性アイコンのスプライト名
        /// </summary>
        public static string GetAttributeIconName(AttributeType attributeType)
        {
            return "attribute_" + attributeType;
        }
    }
}
