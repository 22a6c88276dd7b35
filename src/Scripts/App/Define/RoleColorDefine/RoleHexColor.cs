using UnityEngine;

namespace App.Define.RoleColorDefine
{
	/// <summary>
	/// ロールカラー定義.
	/// </summary>
	public static class RoleHexColor
	{
		/// <summary>
		/// ロールカラーHex値 T .
		/// </summary>
		public const string tank = "3770DFFF";

		/// <summary>
		/// ロールカラーHex値 PA.
		/// </summary>
		public const string physical_attacker = "FF6863FF";

		/// <summary>
		/// ロールカラーHex値 MA.
		/// </summary>
		public const string magical_attacker = "9737DFFF";

		/// <summary>
		/// ロールカラーHex値 A .
		/// </summary>
		public const string assist = "F6FF6AFF";

		/// <summary>
		/// ロールカラーHex値 H.
		/// </summary>
		public const string healer = "68DF67FF";
	}
}
