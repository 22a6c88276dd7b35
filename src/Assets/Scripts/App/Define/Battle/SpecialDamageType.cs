using App.Util;

namespace App.Define.Battle
{
	/// <summary>
	/// 攻撃を受けたときの特殊ダメージタイプ.
	/// </summary>
	public enum SpecialDamageType
	{
		/// <summary>
		/// なし.
		/// </summary>
		None,

		/// <summary>
		/// クリティカル.
		/// </summary>
		Critical,

		/// <summary>
		/// バックアタック.
		/// </summary>
		BackAttack,

		/// <summary>
		/// 弱点.
		/// </summary>
		Weakness
	}
}
