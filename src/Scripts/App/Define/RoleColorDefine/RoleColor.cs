/*
 * Converts the role hex strings of RoleHexColor into Unity colors once, when the class is
 * initialized, so a string HexToColor cannot parse makes that initialization throw.
 */
using App.Util;
using UnityEngine;

namespace App.Define.RoleColorDefine
{
	/// <summary>
	/// ロールカラー（RoleHexColor の色）.
	/// </summary>
	public static class RoleColor
	{
		public static readonly Color tank = ColorUtil.HexToColor(RoleHexColor.tank);
		public static readonly Color physical_attacker = ColorUtil.HexToColor(RoleHexColor.physical_attacker);
		public static readonly Color magical_attacker = ColorUtil.HexToColor(RoleHexColor.magical_attacker);
		public static readonly Color assist = ColorUtil.HexToColor(RoleHexColor.assist);
		public static readonly Color healer = ColorUtil.HexToColor(RoleHexColor.healer);
	}
}
