/*
 * Serializable role record, built by field mapping or from a CSV row, whose key drives everything
 * else. RoleType parses key by name. The potential list, sort order, icon name and main color all
 * derive from key or from that parsed type.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Define;
using RoleColorDefine = App.Define.RoleColorDefine;
using App.Define.Battle;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    [Serializable]
	public sealed class RoleInfo
	{
		public RoleInfo ()
		{

		}

        /// <summary>
        /// Reads only columns 0 (key) and 1 (name); any further columns are ignored.
        /// </summary>
        public RoleInfo(string[] csv)
        {
            key = csv[0];
            name = csv[1];
        }

        public string key;
        public string name;

        public RoleType RoleType {
            get { return (RoleType)Enum.Parse(typeof(RoleType), key); }
        }

        public PotentialInfo[] PotentialInfos
        {
            // Filters the full potential table by role_key on every access and returns a new array
            // each time.
            get { return PotentialInfo.All.Where(x => x.role_key == key).ToArray(); }
        }

        public int SortIndex
        {
            // Sort order follows the numeric values of the RoleType enum, so reordering enum
            // members changes the sort.
            get { return (int)RoleType; }
        }

        public string IconName
        {
            get { return BattleConstants.ROLE_ICON + key; }
        }

        internal Color MainColor
        {
            get
            {
                // Maps each of the five known roles to its color in RoleColorDefine; any other
                // parsed value throws ArgumentOutOfRangeException.
                switch (RoleType)
                {
                    case RoleType.tank:
                        return RoleColorDefine.RoleColor.tank;
                    case RoleType.physical_attacker:
                        return RoleColorDefine.RoleColor.physical_attacker;
                    case RoleType.magical_attacker:
                        return RoleColorDefine.RoleColor.magical_attacker;
                    case RoleType.assist:
                        return RoleColorDefine.RoleColor.assist;
                    case RoleType.healer:
                        return RoleColorDefine.RoleColor.healer;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
