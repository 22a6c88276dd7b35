using App.Util;

namespace App.Define.Battle
{
	/// <summary>
	/// ステータス名.
	/// </summary>
	public enum StatsName
	{
		/// <summary>
		/// 物理攻撃.
		/// </summary>
		[StringValue("Physical Attack")]
		physical_attack,

		/// <summary>
		/// 魔法攻撃.
		/// </summary>
		[StringValue("Magical Attack")]
		magic_attack,

		/// <summary>
		/// 物理防御.
		/// </summary>
		[StringValue("Physical Defense")]
		physical_defense,

		/// <summary>
		/// 魔法防御.
		/// </summary>
		[StringValue("Magical Defense")]
		magic_defense
	}
}
