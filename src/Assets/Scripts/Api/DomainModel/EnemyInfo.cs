/*
 * Holds an enemy's master row and resolves race, weak attributes and abilities on each read.
 * GetItem searches All, the cached enemy_infos array. GetCleanKey derives a base key from keys
 * that carry the alternate marker.
 */
using System;
using System.Linq;
using App.Util;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class EnemyInfo
	{
		public string key;
		public string name;
		public string race_key;
		public string[] weak_attribute_keys;
		public int hate_probability;
		public string[] ability_keys;		// from csv "|"split

		/// <summary>
		/// Reads columns 0, 1 and 12 to 15; the columns in between are not used here.
		/// </summary>
		public EnemyInfo (string[] csv)
		{
			key = csv [0];
			name = csv [1];
			race_key = csv [12];
			weak_attribute_keys = DomainModelUtils.SplitKeys (csv [13]);
			ability_keys = DomainModelUtils.SplitKeys (csv [14]);
			hate_probability = DomainModelUtils.CastToInt (csv [15]);
		}

		public RaceInfo RaceInfo {
			get { 
				return MonsumCache.StaticData.race_infos.FirstOrDefault (x => x.key == race_key);
			}
		}
		
		public System.Collections.Generic.IEnumerable<AttributeType> WeakAttributes {
			get { 
				// Every key must name an AttributeType member, otherwise Enum.Parse throws and the
				// whole read fails.
				return weak_attribute_keys.Select (x => (AttributeType)Enum.Parse (typeof(AttributeType), x)).ToArray ();
			}
		}
	
		public System.Collections.Generic.IEnumerable<AbilityInfo> AbilityInfos {
			get { 
				return ability_keys.Select (x => MonsumCache.StaticData.ability_infos.FirstOrDefault (y => y.key == x)).Where (x => x != null).ToArray ();
			}
		}

		/// <summary>
		/// すべてのマスターデータの存在するモンスターデータ
		/// </summary>
		/// <value>すべての</value>
		public static EnemyInfo[] All {
			get {
				return MonsumCache.StaticData.enemy_infos;
			}
		}
	
		public static EnemyInfo GetItem(string characterKey)
		{
			return EnemyInfo.All.FirstOrDefault( x=> x.key == characterKey);
		}

		/// <summary>
		/// アビリティの有無
		/// </summary>
		/// <value><c>true</c> if this instance has abilities; otherwise, <c>false</c>.</value>
		public bool HasAbilities {
			get {
				return ability_keys != null && ability_keys.Length > 0;
			}
		}

		public string GetCleanKey()
		{
			// Cuts the key at the first occurrence of the marker. With a marker M, key abcMx2
			// gives abc, and keys without the marker are returned unchanged.
			if(key.Contains(BattleConstants.ALT_ENEMY_INFO))
			{
				int index  = key.IndexOf (BattleConstants.ALT_ENEMY_INFO);
				return key.Remove(index);
			}
			return key;
		}
	}
}
