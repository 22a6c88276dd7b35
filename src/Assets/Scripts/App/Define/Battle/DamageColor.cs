using App.Util;

namespace App.Define.Battle
{
	/// <summary>
	/// 表示するダメージの色定義.
	/// </summary>
	public enum DamageColor
	{
		/// <summary>
		/// 白色(通常).
		/// </summary>
		[StringValue("White")]
		Normal = 0,

		/// <summary>
		/// 緑色(回復).
		/// </summary>
		[StringValue("Green")]
		Healing = 1,

		/// <summary>
		/// 赤色(防御).
		/// </summary>
		[StringValue("Red")]
		Block = 2,

		/// <summary>
		/// 紫色(毒).
		/// </summary>
		[StringValue("Purple")]
		Poison = 3,

		/// <summary>
		/// 赤色(オーバーキル).
		/// </summary>
		[StringValue("Red")]
		OverKill = 4,

		/// <summary>
		/// 赤色(毒で倒した).
		/// </summary>
		[StringValue("Red")]
		Critical = 5,

		/// <summary>
		/// 紫色(毒).
		/// </summary>
		[StringValue("Purple")]
		Light = 6,
	}
}
