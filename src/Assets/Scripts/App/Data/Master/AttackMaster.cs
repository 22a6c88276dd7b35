/*
 * Holds one row of the attack master table as public fields. A fifteen-column CSV row is read by
 * fixed position, and GenerateCsvData writes it back in the same order. Enum and number columns go
 * through the base class's CastTo helpers, and the parameterless constructor sets defaults only
 * for the non-numeric fields.
 */
using UnityEngine;
using App.Api.EnumModel;
using App.Define.Resource;
using System;

namespace App.Data.Master
{
    public class AttackMaster : Base.MasterBase
    {
        public string key;
        public AttackType attack_type;
        public AttributeType attribute_type;
        public DamageType damage_type;
        public CollisionType collision_type_chara;
        public CollisionType collision_type_object;
        public DamageFormulaType damage_formula_type;
        public float damage_value;
        public float distance;
        public float time;
        public float radius;
        public float angle;
        public int num_targets;
        public string battle_skill_list_key;
        public string developer_memo;

        /// <summary>
        /// Numeric fields are left at 0, and both collision types start as dissapear.
        /// </summary>
        public AttackMaster() {
			key = String.Empty;
			collision_type_chara = CollisionType.dissapear;
			collision_type_object = CollisionType.dissapear;
			attack_type = AttackType.ally_recovery;
			attribute_type = AttributeType.none;
			damage_type = DamageType.physical;
			damage_formula_type = DamageFormulaType.none;
            battle_skill_list_key = String.Empty;
            developer_memo = String.Empty;
        }

		public AttackMaster(string[] csv) : base(csv)
		{
			// Points csvFiles at the Attacks CSV path before the columns are read.
			this.csvFiles = CsvFilePath.Attacks.StringValue();

			key = csv[0];
			attack_type = CastToEnum<AttackType>(csv[1]);
			attribute_type = CastToEnum<AttributeType>(csv[2]);
			damage_type = CastToEnum<DamageType>(csv[3]);
			collision_type_chara = CastToEnum<CollisionType>(csv[4]);
			collision_type_object = CastToEnum<CollisionType>(csv[5]);
			damage_formula_type = CastToEnum<DamageFormulaType>(csv[6]);
			damage_value = CastToFloat(csv[7]);
			distance = CastToFloat(csv[8]);
			time = CastToFloat(csv[9]);
			radius = CastToFloat(csv[10]);
			angle = CastToFloat(csv[11]);
			num_targets = CastToInt(csv[12]);
			// Column 13 passes through CastToString, while column 14 is taken as is.
			battle_skill_list_key = CastToString(csv[13]);
			developer_memo = csv[14];
		}

		/// <summary>
		/// Fifteen values in the constructor's column order, with enums written by name and numbers
		/// by ToString.
		/// </summary>
		public override string[] GenerateCsvData() {
			return new string[]{
				key,
				attack_type.ToString(),
				attribute_type.ToString(),
				damage_type.ToString(),
				collision_type_chara.ToString(),
				collision_type_object.ToString(),
				damage_formula_type.ToString(),
				damage_value.ToString(),
				distance.ToString(),
				time.ToString(),
				radius.ToString(),
				angle.ToString(),
				num_targets.ToString(),
				battle_skill_list_key,
				developer_memo
			};
		}
    }
}
