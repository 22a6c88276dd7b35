/*
 * Holds one potential row read from CSV and links it to cached static data: its role by key, its
 * potential kind by enum name, and the list of rows for a role.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Util;
using UnityEngine;
using App.Data;
using System;

namespace App.Api.StaticData
{
    [Serializable]
    public class PotentialInfoStab
    {
        public string role_key;
        public string potential_kind_key;
        public int value;

        /// <summary>
        /// CSVの文字列配列data_tableと対応しています。
        /// 余分な country_codeと archive_flagのふたつの要素は無視してください。
        /// </summary>
        public PotentialInfoStab(string[] csv)
        {
            role_key = csv[0];
            potential_kind_key = csv[1];
            value = (int)csv[2].CastToInt();
        }

        public DomainModel.RoleInfo RoleInfo
        {
            get
            {
                // Returns null when no cached role has a matching key. The search runs again on
                // every read.
                return MonsumCache.StaticData.role_infos.FirstOrDefault(x => x.key == this.role_key);
            }
        }

        public PotentialKindTypes PotentialKindType
        {
            get
            {
                // Enum.Parse is case-sensitive. It throws ArgumentException when the key names no
                // PotentialKindTypes member, and ArgumentNullException when the key is null.
                return (PotentialKindTypes)Enum.Parse(typeof(PotentialKindTypes), this.potential_kind_key);
            }
        }

        public static List<PotentialInfoStab> GetByRole(DomainModel.RoleInfo roleInfo)
        {
            return MonsumCache.StaticData.potential_info_stabs.Where(x => x.role_key == roleInfo.key).ToList();
        }

    }
}
