using App.Util;

namespace App.Define.Battle
{
	/// <summary>
	/// 戦闘メッセージ定義クラス.
	/// </summary>
	public enum CombatMessege
	{
		/// <summary>
		/// ステータス.
		/// </summary>
		Stats,

		/// <summary>
		/// プレイヤーのステータス.
		/// </summary>
		StatsPlayer,

		/// <summary>
		/// 衝突判定.
		/// </summary>
		Collision,

		/// <summary>
		/// 受けたダメージ量.
		/// </summary>
		[StringValue("Total Damage")]
		TotalDamage,

		/// <summary>
		/// バトルスキル.
		/// </summary>
		[StringValue("Battle Skill")]
		BattleSKill,

		/// <summary>
		/// ヘイト.
		/// </summary>
		[StringValue("Hate")]
		Hate,

		/// <summary>
		/// ヘイトスキル.
		/// </summary>
		[StringValue("Hate ability")]
		HateAbility,

		/// <summary>
		/// 連携スキル.
		/// </summary>
		[StringValue("Combo Skill")]
		ComboSkill,

		/// <summary>
		/// 最小ダメージ.
		/// </summary>
		[StringValue("Minimal Damage")]
		MinimalDamage
	}
}
