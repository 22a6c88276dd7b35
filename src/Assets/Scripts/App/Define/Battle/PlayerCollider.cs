namespace App.Define.Battle
{
	/// <summary>
	/// プレイヤーのコライダー.
	/// </summary>
	public enum PlayerCollider
	{
		/// <summary>
		/// 攻撃.
		/// </summary>
		Attack = 0,

		/// <summary>
		/// 防御.
		/// </summary>
		Defense,
	}
}
