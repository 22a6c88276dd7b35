using System;
using App.Util;

namespace App.Api.DomainModel
{
	/// <summary>
	/// スキル副次効果ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class ExtraEffectInfo
	{
		/// <summary>
		/// 副次効果キー
		/// </summary>
		public string key;

		/// <summary>
		/// 名称
		/// </summary>
		public string name;

		/// <summary>
		/// 効果値
		/// </summary>
		public long effect_value;

		/// <summary>
		/// 時間（各戦闘で適用するデータが先に受信した場合、時間単位が変わってしまうので、フィールドを分けた）
		/// </summary>
		public long duration_value;

		/// <summary>
		/// アクション確率
		/// </summary>
		public long probability;

		/// <summary>
		/// 副次効果対象キー
		/// </summary>
		public string target_key;

		/// <summary>
		/// 副次効果 発動キー
		/// </summary>
		public string invocation_key;

		/// <summary>
		/// 副次効果グループキー
		/// </summary>
		public string extra_group_key;

		/// <summary>
		/// 説明
		/// </summary>
		public string description;
	}
}
