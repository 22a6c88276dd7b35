/*
 * Holds one stage enemy's master record and converts it to and from a CSV row. The array
 * constructor reads nine columns by position into the fields, and GenerateCsvData writes them back
 * in the same order, so both must change together.
 */
using System;
using App.Api.EnumModel;
using App.Define.Resource;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class EnemyStageInfo : App.Data.Base.MasterBase
    {
        public string key;
        public string name;
        [Range(1, 99)]
        public int level;
        [Range(0.5f, 4f)]
        public float body_size;
        public string enemy_attack_list_key;
        public string stage_drop_info_key;
        public string enemy_type_key;

        [Header("ボス設定")]
        public string break_keys;
        public string mode_keys;

        public EnemyStageInfo()
        {
            key = string.Empty;
            enemy_type_key = "normal";
            enemy_attack_list_key = string.Empty;
            stage_drop_info_key = string.Empty;
            break_keys = string.Empty;
            mode_keys = string.Empty;
        }

        /// <summary>
        /// Expects at least nine columns; a shorter array throws IndexOutOfRangeException at the
        /// first missing index.
        /// </summary>
        public EnemyStageInfo(string[] csv) : base(csv)
        {
            this.csvFiles = CsvFilePath.StageEnemy.StringValue();

            this.key = csv[0];
            this.name = csv[1];
            // The parsed level is clamped to 1–100, so "0" becomes 1 and "150" becomes 100.
            this.level = Mathf.Clamp(DomainModelUtils.CastToInt(csv[2]), 1, 100);
            this.body_size = DomainModelUtils.CastToFloat(csv[3]);
            this.enemy_type_key = csv[4];
            this.enemy_attack_list_key = csv[5]; 
            this.stage_drop_info_key = csv[6]; 
            this.break_keys = csv[7];
            this.mode_keys = csv[8];
        }

        /// <summary>
        /// Parses enemy_type_key by enum name on every access; a key matching no EnemyType member
        /// makes Enum.Parse throw.
        /// </summary>
        public EnemyType EnemyType { get { return (EnemyType)Enum.Parse(typeof(EnemyType), enemy_type_key); } }

        public override string[] GenerateCsvData()
        {
            return new string[] { key, name, level.ToString(), body_size.ToString(), enemy_type_key, enemy_attack_list_key.ToString(), stage_drop_info_key, break_keys, mode_keys };
        }
    }
}
