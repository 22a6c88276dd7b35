/*
 * Holds one battle skill record, built from a 14-column CSV row, from a BattleStateInfo describing
 * an active battle state, or left empty. Keys are stored as strings and parsed to enums on each
 * read. Most classification flags are substring tests on the BattleSkillType name, so one skill
 * type can meet several flags at once. CalculateValue turns the percentage or the fixed amount
 * into a concrete number, and the icon-name helpers build asset names from the raw keys.
 */
using System;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Define.Battle;
using App.Scene.Battle.Combat;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class BattleSkillInfo
	{
		/// <summary>
		/// マスタID
		/// </summary>
		public string key;
		/// <summary>
		/// 名称
		/// </summary>
		public string name;
		/// <summary>
		/// 使用回数
		/// </summary>
		public int use_times;
		/// <summary>
		/// ダメージ種別
		/// </summary>
		public string damage_key;
		/// <summary>
		/// 継続ターン数
		/// </summary>
		public int turn_duration;
		/// <summary>
		/// 種別
		/// </summary>
		public string battle_skill_key;
		/// <summary>
		/// 属性
		/// </summary>
		public string attribute_key;
		/// <summary>
		/// 対象
		/// </summary>
		public string target_key;
		/// <summary>
		/// 説明文
		/// </summary>
		/// <remarks>UI側で使われる文言</remarks>
		public string description;
		/// <summary>
		///  発生確率
		/// </summary>
		public float probability;
		/// <summary>
		/// 固定値数
		/// </summary>
		public int fixed_value;
		/// <summary>
		/// 割合数
		/// </summary>
		public float percentage;
		/// <summary>
		/// エフェクト
		/// </summary>
		public string effect_key;
		/// <summary>
		/// 音声
		/// </summary>
		public string sound_key;

		public BattleSkillInfo() {}
		
		/// <summary>
		/// Uses the state's skill type name for key, name and battle_skill_key, and copies its
		/// turns and per-turn percentage. The damage, attribute, target and effect keys stay null,
		/// so the properties that parse them need those keys set first.
		/// </summary>
		public BattleSkillInfo(BattleStateInfo battleStateInfo)
		{
			key = battleStateInfo.battleSkillType.ToString();
			name = battleStateInfo.battleSkillType.ToString();
			battle_skill_key = battleStateInfo.battleSkillType.ToString();
			turn_duration = battleStateInfo.turns;
			percentage = battleStateInfo.percentageDamagePerTurn;
		}

		public BattleSkillInfo(string[] csv)
		{
			key = csv[0];
			name = csv[1];
			use_times = DomainModelUtils.CastToInt(csv[2]);
			damage_key = csv[3];
			turn_duration = DomainModelUtils.CastToInt(csv[4]);
			battle_skill_key = csv[5];
			attribute_key = csv[6];
			target_key = csv[7];
			description = csv[8];
			probability = DomainModelUtils.CastToFloat(csv[9]);
			fixed_value = DomainModelUtils.CastToInt(csv[10]);
			percentage = DomainModelUtils.CastToFloat(csv[11]);
			// An empty effect column becomes the none effect's name, so EffectType always has a
			// name to parse for CSV rows.
			effect_key = !string.IsNullOrEmpty(csv[12]) ? csv[12] : EffectType.none.ToString();
			sound_key = csv[13];
		}

		public DamageType DamageType => (DamageType)Enum.Parse(typeof(DamageType), damage_key);

		public BattleSkillType BattleSkillType => (BattleSkillType)Enum.Parse(typeof(BattleSkillType), battle_skill_key);

		public AttributeType AttributeType => (AttributeType)Enum.Parse(typeof(AttributeType), attribute_key);

		public TargetType TargetType => (TargetType)Enum.Parse(typeof(TargetType), target_key);

		public EffectType EffectType => (EffectType)Enum.Parse(typeof(EffectType), effect_key);

		/// <summary>
		/// 値の設定
		/// </summary>
		public int CalculateValue(float baseValue)
		{
			// A positive percentage wins and fixed_value is then ignored: base 250 at 12 gives 30,
			// and base 50 at 25 gives 12.5, which Mathf.RoundToInt rounds to the even 12. With a
			// percentage of 0 or below, the base is ignored and fixed_value is returned.
			return percentage > 0 ? Mathf.RoundToInt(baseValue * (percentage / 100f)) : fixed_value;
		}

		/// <summary>
		/// 攻撃力の文字が含まれているか
		/// </summary>
		public bool IsAttack => BattleSkillType.ToString().Contains("_attack");

		/// <summary>
		/// 守備力の文字が含まれているか
		/// </summary>
		public bool IsDefense => BattleSkillType.ToString().Contains("_defense");

		/// <summary>
		/// デバフの文字が含まれているか
		/// </summary>
		public bool IsDebuff => BattleSkillType.ToString().Contains("buff_down");

		/// <summary>
		/// バフの文字が含まれているか
		/// </summary>
		public bool IsBuff => BattleSkillType.ToString().Contains("buff_up");

		/// <summary>
		/// 物理の文字が含まれているか
		/// </summary>
		public bool IsPhysical => BattleSkillType.ToString().Contains("_physical_");

		/// <summary>
		/// 魔法の文字が含まれているか
		/// </summary>
		public bool IsMagical => BattleSkillType.ToString().Contains("_magical_");

		/// <summary>
		/// クリアの文字が含まれているか
		/// </summary>
		public bool IsClear => BattleSkillType.ToString().Contains("clear_");

		/// <summary>
		/// 回復効果か
		/// </summary>
		public bool IsRecovery => BattleSkillType == BattleSkillType.recovery;

		/// <summary>
		/// ディレイ効果か
		/// </summary>
		public bool IsDelay => BattleSkillType == BattleSkillType.delay;

		/// <summary>
		/// 状態異常を付与する系か
		/// </summary>
		public bool IsGrant => EnumModelEx.IsGrant(BattleSkillType);

		/// <summary>
		/// 属性を所持しているか
		/// </summary>
		public bool HasOwnAttribute => AttributeType != AttributeType.none && AttributeType != AttributeType.unit;

		/// <summary>
		/// 状態変化かどうか
		/// </summary>
		public bool IsState => BattleSkillType == BattleSkillType.ability_sealed
			|| BattleSkillType == BattleSkillType.skill_sealed || BattleSkillType == BattleSkillType.poison
			|| BattleSkillType == BattleSkillType.paralysis;

		/// <summary>
		/// 毒を除いたステ異常かどうか
		/// </summary>
		public bool IsStatNoPoison => BattleSkillType == BattleSkillType.ability_sealed
		                      || BattleSkillType == BattleSkillType.skill_sealed
		                      || BattleSkillType == BattleSkillType.paralysis;

		/// 毒を含めたステ異常かどうか
		public static bool IsStateBattleSkilll(BattleSkillType battleSkillType) => battleSkillType == BattleSkillType.ability_sealed
							  || battleSkillType == BattleSkillType.skill_sealed
		                      || battleSkillType == BattleSkillType.poison
		                      || battleSkillType == BattleSkillType.paralysis;

		/// <summary>
		/// Maps the unit attribute to none and passes every other attribute through, which matches
		/// HasOwnAttribute treating both as having no attribute of their own.
		/// </summary>
		public AttributeType GetAttribute => AttributeType == AttributeType.unit ? AttributeType.none : AttributeType;

		/// <summary>
		/// 大アイコン名
		/// </summary>
		public string IconName => BattleConstants.BS_BIG_ICON + battle_skill_key;

		/// <summary>
		/// Uses GetAttribute, so a skill with the unit attribute gets the same icon name as one
		/// with none.
		/// </summary>
		public string AttributeCircleIconName => BattleConstants.BS_ATTRIBUTE + GetAttribute;

		/// <summary>
		/// Appends the raw damage_key, so the name follows the stored string rather than a parsed
		/// DamageType.
		/// </summary>
		public string DamageTypeIconName => BattleConstants.BS_DAMAGE + damage_key;

		/// <summary>
		/// Also builds the sprite name from the raw damage_key, with a fixed prefix instead of a
		/// BattleConstants one.
		/// </summary>
		public string AttackTypeSpriteName => $"status_damage_type_{damage_key}";
	}
}
