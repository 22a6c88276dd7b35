/*
 * Converts decimal degrees to and from a dotted "d.m.s" string, and shifts latitude and longitude
 * between the Bessel and WGS84 datums using linear formulas. ParseDmsToDegree reads the fourth
 * dot-separated part as the seconds' fraction, which is the layout ParseDegreeToDms writes.
 */
namespace App.Util
{
    using System;
    using System.Globalization;

    public static class GeoUtil
    {
        public static string ParseDegreeToDms(double value)
        {
            double tmp_value = value;

            int dd; // JPN 度
            int mm; // JPN 分
            double ss; // JPN 秒

            // For 35.6583: dd 35, then 0.6583*60 = 39.498 gives mm 39, then 0.498*60 = 29.88 gives
            // ss.
            dd = (int)Math.Floor(tmp_value);
            tmp_value = (tmp_value - dd) * 60;

            mm = (int)Math.Floor(tmp_value);
            tmp_value = (tmp_value - mm) * 60;

            ss = tmp_value;

            // Only zeros are trimmed, so the seconds keep their point, e.g. "30.000" becomes
            // "30.", and the result always splits into four parts.
            return string.Format("{0}.{1}.{2}", dd, mm, ss.ToString("F3", CultureInfo.InvariantCulture).TrimEnd('0'));
        }

        public static double ParseDmsToDegree(string value)
        {
            var parts = value.Split('.');

            var convValue = double.Parse(parts[0]) +
                double.Parse(parts[1]) / Math.Pow(60, 1) +
                double.Parse(parts[2] + "." + parts[3], CultureInfo.InvariantCulture) / Math.Pow(60, 2);

            return convValue;
        }

        /// <summary>
        /// 準拠楕円体が異なる(JPN:Bessel1841 -> USA:WGS84)場合、緯度・経度の値の計算が必要
        /// </summary>
        /// <param name="lat"> 緯度 [°]</param>
        /// <param name="lon"> 経度 [°]</param>
        public static void ParseJapaneseDoubleToWorldDouble(ref double lat, ref double lon)
        {
            // Copies are needed because lat is overwritten before lon is computed, and lon must
            // use the original latitude.
            double tmp_lat = lat;
            double tmp_lon = lon;

            lat = tmp_lat - tmp_lat * 0.00010695 + tmp_lon * 0.000017464 + 0.0046017;
            lon = tmp_lon - tmp_lat * 0.000046038 - tmp_lon * 0.000083043 + 0.010040;
        }

        /// <summary>
        /// 準拠楕円体が異なる(USA:WGS84 -> JPN:Bessel1841)場合、緯度・経度の値の計算が必要
        /// </summary>
        /// <param name="lat"> 緯度 [°]</param>
        /// <param name="lon"> 経度 [°]</param>
        public static void ParseWorldDoubletoJapaneseDouble(ref double lat, ref double lon)
        {
            // Same reason as the other direction: lon must be computed from the unmodified
            // latitude.
            double tmp_lat = lat;
            double tmp_lon = lon;

            lat = tmp_lat + tmp_lat * 0.00010696 - tmp_lon * 0.000017467 - 0.004602;
            lon = tmp_lon + tmp_lat * 0.000046047 + tmp_lon * 0.000083049 - 0.010041;
        }
    }
}
