namespace App.Define.Character
{
	/// <summary>
	/// 絞込みレア度タイプ定義.
	/// </summary>
	public enum FilterRarityType
	{
		/// <summary>
		/// レア度1.
		/// </summary>
		Rarity1,

		/// <summary>
		/// レア度2.
		/// </summary>
		Rarity2,

		/// <summary>
		/// レア度3.
		/// </summary>
		Rarity3,

		/// <summary>
		/// レア度4.
		/// </summary>
		Rarity4,

		/// <summary>
		/// レア度5.
		/// </summary>
		Rarity5,

		/// <summary>
		/// レア度6.
		/// </summary>
		Rarity6,
	}
}
