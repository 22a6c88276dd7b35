/*
 * Holds one ability record, filled either from a character ability master entry or from a CSV row
 * whose columns map in fixed order to the fields. The string keys are kept as stored and become
 * enum values only when a typed property is read, so a key that names no enum member throws at
 * that read rather than at construction. The classification helpers test the sub-group key, either
 * by substring or against fixed sets of sub-group members. Depending on the caller, the trigger
 * value is read as a race key or as a gender name.
 */
using App.Api.EnumModel;
using App.Data.Cache;
using App.Data.Master;
using App.Util;
using System;
using System.Linq;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class AbilityInfo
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
		/// 付与対象
		/// </summary>
		public string target_key;
		/// <summary>
		/// 固定値
		/// </summary>
		public int fixed_value;
		/// <summary>
		/// 割合
		/// </summary>
		public float percentage;
		/// <summary>
		/// 説明
		/// </summary>
		public string description;
		/// <summary>
		/// エフェクト
		/// </summary>
		public string effect_key;
		/// <summary>
		/// 効果種別
		/// </summary>
		public string ability_group_key;
		/// <summary>
		/// サブ効果種別
		/// </summary>
		public string sub_ability_group_key;
		/// <summary>
		/// トリガータイプ
		/// </summary>
		public string trigger_type;
		/// <summary>
		/// トリガー条件となる値
		/// </summary>
		public string trigger_value;

		public AbilityInfo()
		{

		}

		/// <summary>
		/// Copies only key, name, target, fixed value, percentage and group from the master.
		/// Description, effect, sub-group and trigger fields stay null, so members that parse or
		/// search sub_ability_group_key need it set first.
		/// </summary>
		public AbilityInfo(AbilityCharacterMaster abilityCharacterMaster)
		{
			key = abilityCharacterMaster.key;
			name = abilityCharacterMaster.name;
			target_key = abilityCharacterMaster.target_type.ToString();
			fixed_value = abilityCharacterMaster.fixed_value;
			percentage = abilityCharacterMaster.percentage;
			ability_group_key = abilityCharacterMaster.ability_group_type.ToString();
		}

		/// <summary>
		/// Columns 0 to 8 are required and columns 9 and 10 are optional. A 9-column row leaves
		/// trigger_type and trigger_value null, and a 10-column row leaves only trigger_value null.
		/// </summary>
		public AbilityInfo(string[] csv)
		{
			key = csv[0];
			name = csv[1];
			target_key = csv[2];
			fixed_value = DomainModelUtils.CastToInt(csv[3]);
			percentage = DomainModelUtils.CastToFloat(csv[4]);
			description = csv[5];
			effect_key = csv[6];
			ability_group_key = csv[7];
			sub_ability_group_key = csv[8];

			if (csv.Count() > 9)
				trigger_type = csv[9];
			if (csv.Count() > 10)
				trigger_value = csv[10];
		}

		public TargetType TargetType => (TargetType)Enum.Parse(typeof(TargetType), target_key);

		public AbilityGroupType AbilityGroupType => (AbilityGroupType)Enum.Parse(typeof(AbilityGroupType), ability_group_key);

		public SubAbilityGroupType SubAbilityGroupType => (SubAbilityGroupType)Enum.Parse(typeof(SubAbilityGroupType), sub_ability_group_key);

		public AbilityTriggerType AbilityTriggerType => (AbilityTriggerType)Enum.Parse(typeof(AbilityTriggerType), trigger_type);

		/// <summary>
		/// Walks every AttributeType name and parses it back to its member. Returns true at the
		/// first one HasAbilityAttribute accepts, and false when none match.
		/// </summary>
		public bool IsAttributeAbility()
		{
			foreach (var attributeTypeKey in Enum.GetNames(typeof(AttributeType)))
			{
				var attributeType = (AttributeType)Enum.Parse(typeof(AttributeType), attributeTypeKey);
				if (HasAbilityAttribute(attributeType))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Substring test on the sub-group key. For a member named X it looks for "X_attribute", so
		/// "X_attribute" passes while "anti_X_attribute" fails, because any key containing "anti"
		/// is rejected.
		/// </summary>
		public bool HasAbilityAttribute(AttributeType attributeType)
		{
			var attributeTypeStr = attributeType.ToString() + "_attribute";
			return sub_ability_group_key.Contains(attributeTypeStr) && !sub_ability_group_key.Contains("anti");
		}

		/// <summary>
		/// 無効化か
		/// </summary>
		public bool IsInvalid => SubAbilityGroupType == SubAbilityGroupType.invalid_debuff
			|| SubAbilityGroupType == SubAbilityGroupType.invalid_magical_fixed_value
			|| SubAbilityGroupType == SubAbilityGroupType.invalid_magical_percentage
			|| SubAbilityGroupType == SubAbilityGroupType.invalid_paralysis
			|| SubAbilityGroupType == SubAbilityGroupType.invalid_physical_fixed_value
			|| SubAbilityGroupType == SubAbilityGroupType.invalid_physical_percentage
			|| SubAbilityGroupType == SubAbilityGroupType.invalid_poison;

		/// <summary>
		/// 反撃系アンチ効果か
		/// </summary>
		public bool IsSpecialAnti => SubAbilityGroupType == SubAbilityGroupType.anti_warp
			|| SubAbilityGroupType == SubAbilityGroupType.anti_magical_barrier;

		/// <summary>
		/// トリガーによる能力上昇の効果か
		/// </summary>
		public bool IsTriggerStatusUp =>
              SubAbilityGroupType == SubAbilityGroupType.trigger_hp_up
           || SubAbilityGroupType == SubAbilityGroupType.trigger_physical_attack_up
           || SubAbilityGroupType == SubAbilityGroupType.trigger_magical_attack_up
           || SubAbilityGroupType == SubAbilityGroupType.trigger_physical_defense_up
           || SubAbilityGroupType == SubAbilityGroupType.trigger_magical_defense_up;

		/// <summary>
		/// Looks up the cached race whose key equals trigger_value, and returns null when none
		/// matches.
		/// </summary>
		[HideInInspector]
		public RaceInfo RaceInfo => MonsumCache.StaticData.race_infos.FirstOrDefault(x => x.key == trigger_value);

		/// <summary>
		/// Parses trigger_value as a GenderType name on every read, so it fits only abilities whose
		/// trigger value holds a gender.
		/// </summary>
		[HideInInspector]
		public GenderType GenderType => (GenderType)Enum.Parse(typeof(GenderType), trigger_value);
	}
}
