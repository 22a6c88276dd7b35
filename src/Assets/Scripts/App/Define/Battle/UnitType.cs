namespace App.Define.Battle
{
	/// <summary>
	/// ユニットのタイプ.
	/// </summary>
	public enum UnitType
	{
		/// <summary>
		/// プレイヤー.
		/// </summary>
		Player,

		/// <summary>
		/// エネミー.
		/// </summary>
		Enemy,

		/// <summary>
		/// オブジェクト.
		/// </summary>
		Block,
	}
}
