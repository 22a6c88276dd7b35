/*
 * Holds a keyed list of enemy attack keys from a CSV row and resolves them to EnemyAttackInfo
 * records.
 */
using System;
using System.Linq;
using App.Util;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class EnemyAttackListInfo
	{
		public string key;
		public string[] enemy_attack_keys;

		public EnemyAttackListInfo (string[] csv)
		{
			this.key = csv [0];
			// The split keys pass through DomainModelUtils.RemoveNoneEmpty before being stored.
			this.enemy_attack_keys = DomainModelUtils.RemoveNoneEmpty (DomainModelUtils.SplitKeys (csv [1]));
		}
		
		public System.Collections.Generic.IEnumerable<EnemyAttackInfo> EnemyAttackInfos {
			get { 
				// Keeps key order and drops keys with no matching EnemyAttackInfo.
				return this.enemy_attack_keys.Select (x => MonsumCache.StaticData.enemy_attack_infos.FirstOrDefault (y => y.key == x)).Where (x => x != null).ToArray ();
			}
		}
	}
}
