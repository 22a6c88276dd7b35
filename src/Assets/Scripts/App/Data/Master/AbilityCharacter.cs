/*
 * Holds one row of the ability master table and converts it to and from a CSV string array. The
 * csv constructor reads twelve columns by fixed position through the base class's CastTo helpers,
 * and GenerateCsvData writes them back in the same order. Column positions in both methods must
 * therefore change together.
 */
using UnityEngine;
using App.Api.EnumModel;
using App.Define.Resource;
using System;

namespace App.Data.Master
{
	/// <summary>
	/// アビリティマスタ
	/// </summary>
	public sealed class AbilityCharacterMaster : Base.MasterBase
	{
		/// <summary>
		/// Sets empty strings and fixed enum values; fixed_value and percentage are left at 0.
		/// </summary>
		public AbilityCharacterMaster()
		{
			this.key = String.Empty;
			this.name = String.Empty;
			this.target_type = TargetType.self_target;
			this.effect_key = String.Empty;
			this.description = String.Empty;
			this.ability_group_type = AbilityGroupType.all;
			this.sub_ability_group_type = SubAbilityGroupType.anti_darkness_attribute_fixed_value;
			this.developer_memo = String.Empty;
			this.created_at = String.Empty;
			this.updated_at = String.Empty;
		}

		public AbilityCharacterMaster (string[] csv) : base(csv)
		{
			// Records the Abilities CSV path for this row before the columns are read.
			this.csvFiles = CsvFilePath.Abilities.StringValue();

			this.key = csv[0];
			this.name = csv[1];
			this.target_type = CastToEnum<TargetType>(csv[2]);
			this.fixed_value = CastToInt(csv[3]);
			this.percentage = CastToFloat(csv[4]);
			// Column 5 is description and column 6 is effect_key, the reverse of the order in
			// which the properties are declared; GenerateCsvData follows the column order.
			this.description = csv[5];
			this.effect_key = csv[6];
			this.ability_group_type = CastToEnum<AbilityGroupType>(csv[7]);
			this.sub_ability_group_type = CastToEnum<SubAbilityGroupType>(csv[8]);
			this.developer_memo = csv[9];
			this.created_at = csv[10];
			this.updated_at = csv[11];
		}

		public string key { get; set; }

		public string name { get; set; }

		public TargetType target_type { get; set; }

		public int fixed_value { get; set; }

		public float percentage { get; set; }

		public string description { get; set; }

		public string effect_key { get; set; }

		public AbilityGroupType ability_group_type { get; set; }

		public SubAbilityGroupType sub_ability_group_type { get; set; }

		public string developer_memo { get; set; }

		public string created_at { get; set; }

		public string updated_at { get; set; }

		/// <summary>
		/// Emits columns 0 to 11 in the order the csv constructor reads them, so a generated row
		/// can be fed back into it.
		/// </summary>
		public override string[] GenerateCsvData() {
			return new string[]{
				this.key,
				this.name,
				this.target_type.ToString(),
				this.fixed_value.ToString(),
				this.percentage.ToString(),
				this.description,
				this.effect_key,
				this.ability_group_type.ToString(),
				this.sub_ability_group_type.ToString(),
				this.developer_memo,
				this.created_at,
				this.updated_at,
			};
		}
	}
}
