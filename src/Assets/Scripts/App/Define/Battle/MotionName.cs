namespace App.Define.Battle
{
	/// <summary>
	/// モーション名.
	/// </summary>
	public enum MotionName
	{
		/// <summary>
		/// 未指定.
		/// </summary>
		Default = -1,

		/// <summary>
		/// 通常.
		/// </summary>
		Wait = 0,

		/// <summary>
		/// 走る.
		/// </summary>
		Move,

		/// <summary>
		/// 飛ぶ.
		/// </summary>
		Fly,

		/// <summary>
		/// 上方向ジャンプ.
		/// </summary>
		JumpU,

		/// <summary>
		/// 前方向ジャンプ.
		/// </summary>
		JumpF,

		/// <summary>
		/// 下方向ジャンプ.
		/// </summary>
		JumpD,

		/// <summary>
		/// 攻撃.
		/// </summary>
		Attack,

		/// <summary>
		/// ダメージ.
		/// </summary>
		Damage,

		/// <summary>
		/// 勝利.
		/// </summary>
		Win,

		/// <summary>
		/// 敗北.
		/// </summary>
		Lose,

		/// <summary>
		/// 歩く.
		/// </summary>
		Walk,

		/// <summary>
		/// 深く上昇しながら走るモーション.
		/// </summary>
		SantdUp,

		/// <summary>
		/// スキル1段目.
		/// </summary>
		Skill01,

		/// <summary>
		/// スキル2段目.
		/// </summary>
		Skill02,

		/// <summary>
		/// スキル3段目.
		/// </summary>
		Skill03,

		/// <summary>
		/// 死亡.
		/// </summary>
		Dead,
	}
}
