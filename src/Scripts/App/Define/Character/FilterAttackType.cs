namespace App.Define.Character
{
	/// <summary>
	/// 絞込み攻撃タイプ定義.
	/// </summary>
	public enum FilterAttackType
	{
		/// <summary>
		/// 物理.
		/// </summary>
		Physical,

		/// <summary>
		/// 魔法.
		/// </summary>
		Magical,
	}
}
