using UnityEngine;

namespace App.Define.Battle
{
	/// <summary>
	/// 戦闘の状態
	/// </summary>
	public enum GamePhase
	{
		/// <summary>
		/// 開始.
		/// </summary>
		Start,

		/// <summary>
		/// プレイヤー操作.
		/// </summary>
		Player,

		/// <summary>
		/// 敵操作.
		/// </summary>
		Enemy,

		/// <summary>
		/// プレイヤーの負け.
		/// </summary>
		Lose,

		/// <summary>
		/// プレイヤーの勝ち.
		/// </summary>
		Win,

		/// <summary>
		/// 終了.
		/// </summary>
		End,
	}
}
