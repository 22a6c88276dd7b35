namespace App.Define.Battle
{
	/// <summary>
	/// ゲームの位相.
	/// </summary>
	public enum MovePhase
	{
		/// <summary>
		/// ターン開始.
		/// </summary>
		Start,

		/// <summary>
		/// ターン移動.
		/// </summary>
		Move,

		/// <summary>
		/// ターン移動終了.
		/// </summary>
		Stop,

		/// <summary>
		/// 目的地に到着.
		/// </summary>
		MoveComplete,

		/// <summary>
		/// ターン終了.
		/// </summary>
		End,

		/// <summary>
		/// 目的地に落下. 入力移動しない
		/// </summary>
		Collapase,
	}
}
