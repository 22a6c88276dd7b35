/*
 * Layer masks are built by shifting 1 left by each Layers value; for example, Player (8) becomes
 * 256, and Static plus Default becomes 1024 | 1 = 1025.
 */
namespace App.Define.Battle
{
	/// <summary>
	/// バトルで使うレイヤーマスク定義.
	/// </summary>
	public static class LayerConst
	{
		private const int Default = 1 << (int)Layers.Default;
		private const int Player = 1 << (int)Layers.Player;
		private const int Enemy = 1 << (int)Layers.Enemy;
		private const int Static = 1 << (int)Layers.Static;
		private const int EndWall = 1 << (int)Layers.EndWall;

		public const int enemyLayerMask = Enemy;
		public const int staticLayerMask = Static;
		public const int endWallLayerMask = EndWall;
		/// <summary>
		/// staticDefaultLayerMask and groundLayerMask have the same value, 1025.
		/// </summary>
		public const int staticDefaultLayerMask = Static | Default;
		public const int groundLayerMask = Static | Default;
		public const int wallLayerMask = Static | EndWall;
		public const int enemyStaticPlayerMask = Enemy | Static | Player;
		public const int enemyStaticEndWallLayerMask = Enemy | Static | EndWall;
		public const int playerStaticEndWallLayerMask = Player | Static | EndWall;
		public const int allBattleLayerMaskWithoutEndWall = Default | Player | Enemy | Static;
	}
}
