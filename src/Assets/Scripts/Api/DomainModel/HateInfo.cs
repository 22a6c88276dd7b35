/*
 * Hate weights for one row. The CSV constructor fills them from fixed columns, while the
 * parameterless constructor leaves every field at its default.
 */
using System;
using App.Util;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ヘイトドメインモデル
	/// </summary>
	[Serializable]
	public sealed class HateInfo
	{
		public float damage_multiplier;
		public int collision;
		public int hit_enemy;
		public int hp_recovery;
		public int clear_state;
		public int buff;
		public int debuff;
		public int clear_buff;
		public int break_ability;
		public float reduction;

		#region Constructor

		public HateInfo()
		{
		}

		public HateInfo(string[] csv)
		{
			// Column 0 is skipped and columns 1 to 10 map in field order, so csv needs at least 11
			// entries or indexing throws.
			damage_multiplier = DomainModelUtils.CastToFloat(csv[1]);
			collision = DomainModelUtils.CastToInt(csv[2]);
			hit_enemy = DomainModelUtils.CastToInt(csv[3]);
			hp_recovery = DomainModelUtils.CastToInt(csv[4]);
			clear_state = DomainModelUtils.CastToInt(csv[5]);
			buff = DomainModelUtils.CastToInt(csv[6]);
			debuff = DomainModelUtils.CastToInt(csv[7]);
			clear_buff = DomainModelUtils.CastToInt(csv[8]);
			break_ability = DomainModelUtils.CastToInt(csv[9]);
			reduction = DomainModelUtils.CastToFloat(csv[10]);
		}

		#endregion
	}
}
