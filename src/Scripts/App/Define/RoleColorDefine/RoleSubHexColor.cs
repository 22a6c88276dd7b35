using UnityEngine;

namespace App.Define.RoleColorDefine
{
	/// <summary>
	/// ロールサブカラー定義.
	/// </summary>
	public static class RoleSubHexColor
	{
		/// <summary>
		/// サブカラー定義 T .
		/// </summary>
		public const string tank = "0D0DE6FF";

		/// <summary>
		/// サブカラー定義 PA .
		/// </summary>
		public const string physical_attacker = "AB3500FF";

		/// <summary>
		/// サブカラー定義 MA .
		/// </summary>
		public const string magical_attacker = "5348D5FF";

		/// <summary>
		/// サブカラー定義 A .
		/// </summary>
		public const string assist = "FFF0B6FF";

		/// <summary>
		/// サブカラー定義 H .
		/// </summary>
		public const string healer = "9BFF4BFF";
	}
}
