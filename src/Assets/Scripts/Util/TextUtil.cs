/*
 * Builds an attribute label by joining the localized text for the attribute's enum name with the
 * localized attribute suffix, with no separator.
 */
using App.Api.EnumModel;
using App.Localize;

namespace App.Util
{
    public class TextUtil
    {
        public TextUtil()
        {
        }

        public static string GetAttribute (AttributeType attributeType)
        {
            var dungeonName = MonsumLocalization.Get(attributeType.ToString());
            var attribute = MonsumLocalization.Get(LocalizationKey.attribute);
            return dungeonName + attribute;
        }
    }
}
