/*
 * Turns hex text into Unity colors and maps each element attribute to a base effect color. The
 * lightning and explosion helpers take that base color and derive four-color lists from it by
 * blending toward white or black. An attribute with no case falls back to white.
 */
using System;
using System.Collections.Generic;
using App.Api.EnumModel;
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// 色のutilメソッド
    /// </summary>
    public static class ColorUtil
    {
        /// <summary>
        /// "RRGGBB"か"RRGGBBAA"(先頭の#は任意)をColorにする
        /// </summary>
        public static Color HexToColor(this string hex)
        {
            hex = hex.TrimStart('#');
            // Each two-digit pair becomes a 0 to 1 channel, and a missing pair gives 1, so six
            // digits mean opaque; e.g. "#ff8000" gives (1, 0.502, 0, 1). Text shorter than two
            // digits gives white, and a non-hex pair makes Convert.ToByte throw.
            Func<int, float> channel = i => hex.Length >= i + 2 ? Convert.ToByte(hex.Substring(i, 2), 16) / 255f : 1f;
            return new Color(channel(0), channel(2), channel(4), channel(6));
        }

        /// <summary>
        /// 属性エフェクトの色
        /// </summary>
        public static Color GetAttributeEffect(AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.fire:
                    return HexToColor("ff4f1e");
                case AttributeType.water:
                    return HexToColor("2a8cff");
                case AttributeType.tree:
                    return HexToColor("3fd94a");
                case AttributeType.thunder:
                    return HexToColor("ffe20a");
                case AttributeType.light:
                    return HexToColor("fff6c8");
                case AttributeType.darkness:
                    return HexToColor("a23cff");
                default:
                    return Color.white;
            }
        }

        /// <summary>
        /// 雷エフェクトの色(根元、light4、random、shockの順)
        /// </summary>
        public static List<Color> GetAttributeEffectLightning(AttributeType attributeType)
        {
            var color = GetAttributeEffect(attributeType);
            // Entries 0 and 2 are the base color, entry 1 lies halfway to white and entry 3 a
            // quarter of the way; for the white fallback every blend is white again.
            return new List<Color> { color, Color.Lerp(color, Color.white, 0.5f), color, Color.Lerp(color, Color.white, 0.25f) };
        }

        /// <summary>
        /// 爆発エフェクトの色(根元、tsubu、bom、circleの順)
        /// </summary>
        public static List<Color> GetAttributeEffectExplosion(AttributeType attributeType)
        {
            var color = GetAttributeEffect(attributeType);
            // Entry 2 is darkened a quarter of the way toward black, while entries 1 and 3 blend
            // toward white as in the lightning list.
            return new List<Color> { color, Color.Lerp(color, Color.white, 0.5f), Color.Lerp(color, Color.black, 0.25f), Color.Lerp(color, Color.white, 0.25f) };
        }
    }
}
