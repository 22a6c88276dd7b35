/*
 * Links an enemy attack row to its AttackInfo and picks an icon sprite name from that attack's
 * damage type.
 */
using System;
using System.Linq;
using App.Util;
using App.Api.EnumModel;
using App.Data.Cache;
namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class EnemyAttackInfo
	{
		public string key;
		public string name;
		public string attack_key;	// から csv
		public int turn;

		/// <summary>
		/// Reads columns 0 to 3; turn is converted by DomainModelUtils.CastToInt.
		/// </summary>
		public EnemyAttackInfo (string[] csv)
		{
			this.key = csv [0];
			this.name = csv [1];
			this.attack_key = csv [2];
			this.turn = DomainModelUtils.CastToInt (csv [3]);
		}

		public AttackInfo AttackInfo {
			get {
				return MonsumCache.StaticData.attack_infos.FirstOrDefault (x => x.key == this.attack_key);
			}
		}


		public string IconEnemyBattleSkill 
		{
			get {
				string iconSkill;
				// Physical and magical damage each get their own icon, and any other damage type
				// falls back to the generic skill icon. AttackInfo is looked up again for each
				// comparison and throws NullReferenceException if attack_key is unknown.
				if (this.AttackInfo.DamageType == DamageType.physical) {
					iconSkill = "ico_enemy_physical_atack";
				} 
				else if(this.AttackInfo.DamageType == DamageType.magical) {
					iconSkill = "ico_enemy_magical_atack";
				} 
				else
				{
					iconSkill = "ico_enemy_skill";
				}
				return iconSkill;
			}
		}
	}
}
