namespace App.Define.Battle
{
	/// <summary>
	/// すり抜けを行うフラグ.
	/// </summary>
	public enum GoThroughFlag
	{
		/// <summary>
		/// すり抜けなし.
		/// </summary>
		None = 0,

		/// <summary>
		/// プレイヤーのすり抜け.
		/// </summary>
		Player = 1,

		/// <summary>
		/// 敵のすり抜け.
		/// </summary>
		Enemy = 2,

		/// <summary>
		/// プレイヤーと敵のすり抜け.
		/// </summary>
		PlayerEnemy = 3,

		/// <summary>
		/// オブジェクトのすり抜け.
		/// </summary>
		Object = 4,

		/// <summary>
		/// プレイヤーとオブジェクトのすり抜け.
		/// </summary>
		PlayerObject = 5,

		/// <summary>
		/// 敵とオブジェクトのすり抜け.
		/// </summary>
		EnemyObject = 6,

		/// <summary>
		/// プレイヤーと敵とオブジェクトのすり抜け.
		/// </summary>
		PlayerEnemyObject = 7,
	}
}
