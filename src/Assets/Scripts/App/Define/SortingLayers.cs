using App.Util;

namespace App.Define
{
	/// <summary>
	/// SortingLayer定義.
	/// </summary>
	public enum SortingLayers
	{
		/// <summary>
		/// デフォルト.
		/// </summary>
		[StringValue("Default")]
		Default = 0,

		/// <summary>
		/// UIの背後に表示するもの.
		/// </summary>
		[StringValue("UI_effects_behind")]
		UIEffectsBehind,

		/// <summary>
		/// UI.
		/// </summary>
		[StringValue("UI")]
		UI,

		/// <summary>
		/// UIのエフェクトなど.
		/// </summary>
		[StringValue("UI_effects")]
		UIEffects,

		/// <summary>
		/// UI Top.
		/// </summary>
		[StringValue("UI_Top")]
		UITop,
	}
}
