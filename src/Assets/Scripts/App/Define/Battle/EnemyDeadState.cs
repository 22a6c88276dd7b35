namespace App.Define.Battle
{
	/// <summary>
	/// 敵の生存が確定する状態
	/// </summary>
	public enum EnemyDeadState
	{
		/// <summary>
		/// 死亡. 戦闘画面から削除される
		/// </summary>
		Dead,

		/// <summary>
		/// 生存 戦闘画面から削除されない
		/// </summary>
		Live
	}
}
