/*
 * Builds a point table from a CSV row: points for each attack kind, physical or magical, paired
 * with each element, plus two special point values. Column positions come from CsvColumns
 * ordinals, and GetCsvValue reads the stored row, so the row must be stored before any field is
 * read. HasSpecialPoint looks only at the two special values.
 */
using System;
using App.Util;

namespace App.Api.DomainModel
{
    /// <summary>
    /// ポイントパターン情報
    /// </summary>
    [Serializable]
    public sealed class PointPatternInfo
    {
        public string key;
        public int physical_none_pt;
        public int physical_fire_pt;
        public int physical_water_pt;
        public int physical_wood_pt;
        public int physical_thunder_pt;
        public int physical_light_pt;
        public int physical_darkness_pt;
        public int magical_none_pt;
        public int magical_fire_pt;
        public int magical_water_pt;
        public int magical_wood_pt;
        public int magical_thunder_pt;
        public int magical_light_pt;
        public int magical_darkness_pt;
        public int damage_sum_pt;
        public int hit_point_pt;

        public int require_points;

        /// <summary>
        /// Ordinal order is the column layout: Key is column 0, the seven physical columns are 1 to
        /// 7, the seven magical columns are 8 to 14, then DamageSumpt is 15 and HitPointPt is 16.
        /// </summary>
        private enum CsvColumns
        {
            Key,
            PhysicalNonePt,
            PhysicalFirePt,
            PhysicalWaterPt,
            PhysicalWoodPt,
            PhysicalThunderPt,
            PhysicalLightPt,
            PhysicalDarknessPt,
            MagicalNonePt,
            MagicalFirePt,
            MagicalWaterPt,
            MagicalWoodPt,
            MagicalThunderPt,
            MagicalLightPt,
            MagicalDarknessPt,
            DamageSumpt,
            HitPointPt,
        }

        private string[] csv;

        public PointPatternInfo(string[] csv)
        {
            // Assigned first because every GetCsvValue call below indexes it; a row with fewer
            // than 17 entries throws IndexOutOfRangeException.
            this.csv = csv;

            key = GetCsvValue(CsvColumns.Key);
            // Each numeric column goes through DomainModelUtils.CastToInt, so its handling of
            // blank or malformed text decides the stored value.
            physical_none_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalNonePt));
            physical_fire_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalFirePt));
            physical_water_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalWaterPt));
            physical_wood_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalWoodPt));
            physical_thunder_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalThunderPt));
            physical_light_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalLightPt));
            physical_darkness_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.PhysicalDarknessPt));
            magical_none_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalNonePt));
            magical_fire_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalFirePt));
            magical_water_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalWaterPt));
            magical_wood_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalWoodPt));
            magical_thunder_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalThunderPt));
            magical_light_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalLightPt));
            magical_darkness_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.MagicalDarknessPt));
            damage_sum_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.DamageSumpt));
            hit_point_pt = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.HitPointPt));
        }

        private string GetCsvValue(CsvColumns column)
        {
            return csv[(int)column];
        }

        /// <summary>
        /// 特殊ポイントがあるかどうか.
        /// </summary>
        public bool HasSpecialPoint
        {
            // Example: damage_sum_pt 0 and hit_point_pt 5 gives true; both 0 gives false even if
            // every element point is set.
            get { return damage_sum_pt > 0 || hit_point_pt > 0; }
        }
    }
}
