namespace App.Define.Character
{
	/// <summary>
	/// キャラクターソートタイプ.
	/// </summary>
	public enum SortType
	{
		/// <summary>
		/// ロール順.
		/// </summary>
		Role,

		/// <summary>
		/// レベル.
		/// </summary>
		Level,

		/// <summary>
		/// HP.
		/// </summary>
		HitPoint,

		/// <summary>
		/// 物理攻撃.
		/// </summary>
		PhysicAttack,

		/// <summary>
		/// 魔法攻撃.
		/// </summary>
		MagicAttack,

		/// <summary>
		/// 物理防御.
		/// </summary>
		PhysicDefense,

		/// <summary>
		/// 魔法防御.
		/// </summary>
		MagicDefense,

		/// <summary>
		/// 足の速さ.
		/// </summary>
		Locomotion,

		/// <summary>
		/// レアリティ.
		/// </summary>
		Rarity,

		/// <summary>
		/// ジョブ.
		/// </summary>
		Job,

		/// <summary>
		/// 取得日時.
		/// </summary>
		Created,
		/// <summary>
		/// 標準.
		/// </summary>
		Default,
	}
}
