namespace App.Define.Character
{
	/// <summary>
	/// 絞込みロールタイプ定義.
	/// </summary>
	public enum FilterRoleType
	{
		/// <summary>
		/// タンク.
		/// </summary>
		Tank,

		/// <summary>
		/// アタッカー.
		/// </summary>
		Attacker,

		/// <summary>
		/// アタッカーM.
		/// </summary>
		AttackerM,

		/// <summary>
		/// ヒーラー.
		/// </summary>
		Healer,

		/// <summary>
		/// アシスト.
		/// </summary>
		Assist,
	}
}
