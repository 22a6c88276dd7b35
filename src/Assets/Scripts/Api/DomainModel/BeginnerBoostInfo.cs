/*
 * Active only while the flag is set and the cached rank is at most max_rank: with a max of 10,
 * rank 10 qualifies and rank 11 does not.
 */
using System;
using UnityEngine;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class BeginnerBoostInfo
	{
		public bool active_flag;
		public int max_rank;
		public float user_exp_leverage;

		public BeginnerBoostInfo() {}

		// === utility ===
		internal bool IsBeginnerBoostActive => active_flag && MonsumCache.DynamicData.header_info.rank <= max_rank;
	}
}
