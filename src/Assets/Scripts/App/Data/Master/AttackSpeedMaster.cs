/*
 * Maps one row of the attack speed table to fields and back to a six-column CSV row. Unlike the
 * other masters, it parses its first two columns inline instead of through base helpers.
 */
using UnityEngine;
using App.Api.EnumModel;
using App.Define.Resource;
using System;
using System.Globalization;

namespace App.Data.Master
{
    public class AttackSpeedMaster : Base.MasterBase
    {
		public AttackType attack_type;
		public float speed;
		public string sound_start_key;
		public string sound_loop_key;
		public string block_collision_sound_key;
		public string unit_collision_sound_key;

		public AttackSpeedMaster() {
			attack_type = AttackType.normal;
			sound_start_key = String.Empty;
			sound_loop_key = String.Empty;
			block_collision_sound_key = String.Empty;
			unit_collision_sound_key = String.Empty;
		}

		public AttackSpeedMaster(string[] csv) : base(csv)
		{
			// Points csvFiles at the AttacksSpeed CSV path.
			this.csvFiles = CsvFilePath.AttacksSpeed.StringValue ();

			// An empty cell falls back to AttackType.normal; Enum.Parse throws on a name the enum
			// does not define.
			this.attack_type = !string.IsNullOrEmpty(csv[0]) ? (AttackType)System.Enum.Parse(typeof(AttackType), csv[0]) : AttackType.normal;
			// Parsing with the invariant culture reads "1.5" as 1.5 whatever the device locale; an
			// empty cell gives 0.
			this.speed = !string.IsNullOrEmpty(csv[1]) ? float.Parse(csv[1], CultureInfo.InvariantCulture) : 0f;
			this.sound_start_key = csv[2];
			this.sound_loop_key = csv[3];
			this.block_collision_sound_key = csv[4];
			this.unit_collision_sound_key = csv[5];
		}

		/// <summary>
		/// Writes the six values in the same column order the csv constructor reads.
		/// </summary>
		public override string[] GenerateCsvData() {
			return new string[]{
				this.attack_type.ToString(),
				this.speed.ToString(),
				this.sound_start_key,
				this.sound_loop_key,
				this.block_collision_sound_key,
				this.unit_collision_sound_key,
			};
		}
    }
}
