/*
 * Maps a list key to the battle skill keys split from its second CSV column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Data.Cache;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class BattleSkillListInfo
	{
		public string key;
		public string[] battle_skill_keys;

		public BattleSkillListInfo(string[] csv)
		{
			key = csv[0];
			battle_skill_keys = DomainModelUtils.RemoveNoneEmpty(DomainModelUtils.SplitKeys(csv[1]));
		}

		/// <summary>
		/// Resolves each key against the cached skills in stored order, dropping keys with no match
		/// and keeping duplicates. A new array is built on every read.
		/// </summary>
		public IEnumerable<BattleSkillInfo> BattleSkillInfos => battle_skill_keys.Select(x => MonsumCache.StaticData.battle_skill_infos.FirstOrDefault(y => y.key == x)).Where(x => x != null).ToArray();
	}
}
