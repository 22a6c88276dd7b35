/*
 * Holds one attack record parsed from a 14-column CSV row in fixed order, with damage, distance,
 * time, radius, angle and target count converted to numbers at construction. The other keys stay
 * strings and are parsed to enums on each property read. The skill list key is resolved against
 * the cached static data when BattleSkillListInfo is read. The helpers classify the attack by its
 * AttackType.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class AttackInfo
	{
		public string key;
		/// <summary>
		/// 攻撃種別
		/// </summary>
		public string attack_key;
		/// <summary>
		/// 属性
		/// </summary>
		public string attribute_key;
		/// <summary>
		/// ダメージ種別
		/// </summary>
		public string damage_key;
		/// <summary>
		/// ぶつかり判定 - ユニット
		/// </summary>
		public string character_collision_key;
		/// <summary>
		/// ぶつかり判定 - オブジェクト
		/// </summary>
		public string object_collision_key;
		/// <summary>
		/// ダメージ計算式
		/// </summary>
		public string damage_formula_key;
		/// <summary>
		/// ダメージ値
		/// </summary>
		public float damage_value;
		/// <summary>
		/// 飛距離
		/// </summary>
		public float distance;
		/// <summary>
		/// 移動時間
		/// </summary>
		public float time;
		/// <summary>
		/// 半径
		/// </summary>
		public float radius;
		/// <summary>
		/// 角度
		/// </summary>
		public float angle;
		/// <summary>
		/// 攻撃対象数
		/// </summary>
		public int num_targets;
		/// <summary>
		/// バトルスキル
		/// </summary>
		public string battle_skill_list_key;

		public AttackInfo(string[] csv)
		{
			key = csv[0];
			attack_key = csv[1];
			attribute_key = csv[2];
			damage_key = csv[3];
			character_collision_key = csv[4];
			object_collision_key = csv[5];
			damage_formula_key = csv[6];
			damage_value = DomainModelUtils.CastToFloat(csv[7]);
			distance = DomainModelUtils.CastToFloat(csv[8]);
			time = DomainModelUtils.CastToFloat(csv[9]);
			radius = DomainModelUtils.CastToFloat(csv[10]);
			angle = DomainModelUtils.CastToFloat(csv[11]);
			num_targets = DomainModelUtils.CastToInt(csv[12]);
			battle_skill_list_key = csv[13];
		}

		public AttackType AttackType => (AttackType)Enum.Parse(typeof(AttackType), attack_key);

		public AttributeType AttributeType => (AttributeType)Enum.Parse(typeof(AttributeType), attribute_key);

		public DamageType DamageType => (DamageType)Enum.Parse(typeof(DamageType), damage_key);

		public CollisionType CollisionTypeChara => (CollisionType)Enum.Parse(typeof(CollisionType), character_collision_key);

		public CollisionType CollisionTypeObject => (CollisionType)Enum.Parse(typeof(CollisionType), object_collision_key);

		public DamageFormulaType DamageFormulaType => (DamageFormulaType)Enum.Parse(typeof(DamageFormulaType), damage_formula_key);

		/// <summary>
		/// Returns null when no cached skill list has a matching key.
		/// </summary>
		public BattleSkillListInfo BattleSkillListInfo => MonsumCache.StaticData.battle_skill_list_infos.FirstOrDefault(x => x.key == battle_skill_list_key);

		/// <summary>
		/// Only the normal attack type scales with radius: a radius of 0.4 gives 2, while every
		/// other type returns 1 whatever its radius.
		/// </summary>
		public float StartPosValue
		{
			get
			{
				switch (AttackType)
				{
					case AttackType.normal:
						return radius * 5;
				}
				return 1;
			}
		}

		/// <summary>
		/// True only for wall_bound, enemy_bound, stop_overall and multistage_hit; every other type
		/// gives false.
		/// </summary>
		public bool IsDirectAttack()
		{
			return AttackType == AttackType.wall_bound || AttackType == AttackType.enemy_bound || AttackType == AttackType.stop_overall || AttackType.multistage_hit == AttackType;
		}

		/// <summary>
		/// True only for ally_recovery and powerup.
		/// </summary>
		public bool IsAppliedToTheUnit()
		{
			return AttackType == AttackType.ally_recovery || AttackType.powerup == AttackType;
		}

		/// <summary>
		/// Checks only that a key is present, so BattleSkillListInfo can still be null if the cache
		/// has no list with that key.
		/// </summary>
		public bool HasBattleSkills => !string.IsNullOrEmpty(battle_skill_list_key);
	}
}
