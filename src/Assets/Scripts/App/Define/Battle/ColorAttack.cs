namespace App.Define.Battle
{
	/// <summary>
	/// 攻撃の色.
	/// </summary>
	public enum ColorAttack
	{
		/// <summary>
		/// 赤.
		/// </summary>
		red = 1,

		/// <summary>
		/// 黄色.
		/// </summary>
		yellow = 2,

		/// <summary>
		/// 緑.
		/// </summary>
		green = 3,

		/// <summary>
		/// なし.
		/// </summary>
		none = 4
	}
}
