namespace App.Define.Battle
{
	/// <summary>
	/// コライダーの形状.
	/// </summary>
	public enum ColliderType
	{
		/// <summary>
		/// 白 高.
		/// </summary>
		collision_8_kadomaru_high,

		/// <summary>
		/// 白 低.
		/// </summary>
		collision_8_kadomaru_low,

		/// <summary>
		/// 黄色.
		/// </summary>
		collision_8_mentori,

		/// <summary>
		/// 赤色.
		/// </summary>
		collision_8_nomal,

		/// <summary>
		/// カプセル.
		/// </summary>
		capsule,

		/// <summary>
		/// キューブ.
		/// </summary>
		cube
	}
}
