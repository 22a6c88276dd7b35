using App.Util;

namespace App.Define.Battle
{
	/// <summary>
	/// エフェクトの位置.
	/// </summary>
	public enum EffectPosition
	{
		/// <summary>
		/// top.
		/// </summary>
		[StringValue("top")]
		Top = 0,

		/// <summary>
		/// back.
		/// </summary>
		[StringValue("back")]
		Center = 1,

		/// <summary>
		/// bottom.
		/// </summary>
		[StringValue("bottom")]
		Bottom = 2
	}
}
