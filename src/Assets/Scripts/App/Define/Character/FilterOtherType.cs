namespace App.Define.Character
{
	/// <summary>
	/// 絞込みその他タイプ定義.
	/// </summary>
	public enum FilterOtherType
	{
		/// <summary>
		/// ロック.
		/// </summary>
		Locked,

		/// <summary>
		/// NEW.
		/// </summary>
		New,
	}
}
