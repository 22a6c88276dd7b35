using App.Api.EnumModel;

namespace App.Define
{
	/// <summary>
	/// バトルオブジェクトのエフェクトキー定義.
	/// </summary>
	public static class BattleTypes
	{
		/// <summary>
		/// 破壊時・移動時のエフェクトキー.
		/// </summary>
		public static class DestroyEffectKey
		{
			public const EffectType None = EffectType.none;
		}

		/// <summary>
		/// 衝突時のエフェクトキー.
		/// </summary>
		public static class CollisionEffectKey
		{
			public const EffectType None = EffectType.none;
		}
	}
}
