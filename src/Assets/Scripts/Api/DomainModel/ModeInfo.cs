/*
 * Builds one roulette mode from a CSV row, converting numeric columns and keeping text keys as
 * read. Column positions come from the CsvColumns enum ordinals, so the enum order must match the
 * row layout. The point pattern and mode type are resolved from those keys on each access.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    /// <summary>
    /// ルーレットの種別
    /// </summary>
    [Serializable]
    public sealed class ModeInfo
    {
        public string key; // キー
        public int require_points; // 必要ポイント数
        public string point_pattern_key; // ポイントパターンキー
        public int turns_duration; // ターン数
        public string mode_type; // モードタイプ

        public float new_physical_attack;

        public float new_magical_attack;

        public float new_physical_defense;

        public float new_magical_defense;

        public bool random_target; // ランダム効果が発動するかどうか

        public string weak_point_id;
        public string new_attack_keys;

        /// <summary>
        /// Each member's ordinal is the column index that GetCsvValue reads, so inserting or
        /// reordering members shifts every later field to a different column.
        /// </summary>
        private enum CsvColumns
        {
            Key,
            RequirePoints,
            PointPatternKey,
            TurnsDuration,
            ModeType,
            NewPhysicalAttack,
            NewMagicalAttack,
            NewPhysicalDefense,
            NewMagicalDefense,
            WeakPointId,
            NewAttackKeys,
        }

        private string[] csv;

        public ModeInfo(string[] csv)
        {
            // Must be stored before the reads below, because GetCsvValue indexes this field. A row
            // with fewer than 11 entries throws IndexOutOfRangeException.
            this.csv = csv;

            key = GetCsvValue(CsvColumns.Key);
            require_points = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.RequirePoints));
            point_pattern_key = GetCsvValue(CsvColumns.PointPatternKey);
            turns_duration = DomainModelUtils.CastToInt(GetCsvValue(CsvColumns.TurnsDuration));
            mode_type = GetCsvValue(CsvColumns.ModeType);
            new_physical_attack = DomainModelUtils.CastToFloat(GetCsvValue(CsvColumns.NewPhysicalAttack));
            new_magical_attack = DomainModelUtils.CastToFloat(GetCsvValue(CsvColumns.NewMagicalAttack));
            new_physical_defense = DomainModelUtils.CastToFloat(GetCsvValue(CsvColumns.NewPhysicalDefense));
            new_magical_defense = DomainModelUtils.CastToFloat(GetCsvValue(CsvColumns.NewMagicalDefense));
            weak_point_id = GetCsvValue(CsvColumns.WeakPointId);
            new_attack_keys = GetCsvValue(CsvColumns.NewAttackKeys);
        }

        /// <summary>
        /// ポイントパターンマスタからの要素を取得
        /// </summary>
        public PointPatternInfo PointPatternInfo
        {
            // Null when no cached pattern has point_pattern_key as its key.
            get { return MonsumCache.StaticData.point_pattern_infos.FirstOrDefault(x => x.key == point_pattern_key); }
        }

        /// <summary>
        /// モードタイプ取得
        /// </summary>
        public ModeType ModeType
        {
            // Parses on every access and throws when mode_type is not a ModeType name;
            // IsChangeStatMode inherits that behaviour.
            get { return (ModeType)Enum.Parse(typeof(ModeType), mode_type); }
        }

        private string GetCsvValue(CsvColumns column)
        {
            return csv[(int)column];
        }

        /// <summary>
        /// 能力ステータスが変化するかどうか.
        /// </summary>
        public bool IsChangeStatMode { get { return ModeType == ModeType.change_parameter; } }
    }
}
