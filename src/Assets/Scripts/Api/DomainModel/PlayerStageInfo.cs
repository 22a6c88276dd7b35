/*
 * Holds one player-side stage row of master data. It reads key, name, level and an optional
 * potential level from CSV, and GenerateCsvData writes all four columns back.
 */
using System;
using System.Linq;
using App.Define.Resource;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class PlayerStageInfo : App.Data.Base.MasterBase
    {
        public string key;
        public string name;
        [Range(1, 100)]
        public int level;
        [Range(0, 10)]
        public int potential_level;

        public PlayerStageInfo()
        {
            key = string.Empty;
            name = string.Empty;
        }

        public PlayerStageInfo(string[] csv) : base(csv)
        {
            this.csvFiles = CsvFilePath.StagePlayer.StringValue();

            this.key = csv[0];
            this.name = csv[1];
            this.level = DomainModelUtils.CastToInt(csv[2]);
            // 過去のマスターデータではpotential_levelが無いので、その場合は初期値を設定
            if (csv.Count() >= 4)
            {
                this.potential_level = DomainModelUtils.CastToInt(csv[3]);
            }
        }

        public override string[] GenerateCsvData()
        {
            // Always writes four columns, so a three-column row that was read in comes back out
            // with potential_level 0.
            return new string[] { key, name, level.ToString(), potential_level.ToString() };
        }
    }
}
