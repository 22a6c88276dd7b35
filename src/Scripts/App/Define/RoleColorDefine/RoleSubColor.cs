/*
 * Does the same conversion as RoleColor, but from RoleSubHexColor: each field is parsed once at
 * class initialization, so a bad hex string fails there and not at each read.
 */
using App.Util;
using UnityEngine;

namespace App.Define.RoleColorDefine
{
	/// <summary>
	/// ロールサブカラー（RoleSubHexColor の色）.
	/// </summary>
	public static class RoleSubColor
	{
		public static readonly Color tank = ColorUtil.HexToColor(RoleSubHexColor.tank);
		public static readonly Color physical_attacker = ColorUtil.HexToColor(RoleSubHexColor.physical_attacker);
		public static readonly Color magical_attacker = ColorUtil.HexToColor(RoleSubHexColor.magical_attacker);
		public static readonly Color assist = ColorUtil.HexToColor(RoleSubHexColor.assist);
		public static readonly Color healer = ColorUtil.HexToColor(RoleSubHexColor.healer);
	}
}
