/*
 * Battle strings and numbers are kept in one static class: tag names, object names looked up in
 * the hierarchy, sprite-name prefixes, and timing values. Because these are const, each value is
 * compiled into the code that uses it.
 */
namespace App.Define.Battle
{
	/// <summary>
	/// バトルの定数定義.
	/// </summary>
	public static class BattleConstants
	{
		#region タグ

		/// <summary>
		/// Each tag string must match a tag defined in the Unity project; assigning or comparing a
		/// tag name that is not defined there raises an error.
		/// </summary>
		public const string PLAYER_TAG = "Player";
		public const string ENEMY_TAG = "Enemy";
		public const string WALL_TAG = "Wall";
		public const string WALL_DESTRUCTIBLE_TAG = "WallDestructible";
		public const string END_WALL_TAG = "EndWall";
		public const string GROUND_TAG = "Ground";
		public const string GROUND_PREFAB_TAG = "GroundPrefab";
		public const string MAP_WIN_TAG = "MapWin";
		public const string BACKGROUND_TAG = "Background";
		public const string MAP_PREFAB = "MapPrefab";
		public const string AREA_LINE = "AreaLine";

		#endregion

		#region オブジェクト名

		/// <summary>
		/// The stage tool finds the map root by calling GameObject.Find with MAPS, so renaming that
		/// object breaks the lookup.
		/// </summary>
		public const string STAGE = "stage";
		public const string MAPS = "maps";
		public const string MAP = "map";
		public const string COLLIDERS = "colliders";
		public const string INNER_COLLIDER = "inner";
		public const string TUTORIAL = "tutorial";

		#endregion

		#region スプライト名の接頭辞

		public const string BS_BIG_ICON = "bs_icon_";
		public const string BS_SMALL_ICON = "bs_small_icon_";
		public const string BS_ATTRIBUTE = "bs_attribute_";
		public const string BS_DAMAGE = "bs_damage_";
		public const string SP_ICON = "sp_icon_";
		public const string COMBO_ICON = "combo_icon_";
		public const string ROLE_ICON = "role_icon_";

		#endregion

		/// <summary>
		/// 別パラメータの敵情報キーに付く接尾辞（これ以降を除くと元のキー）.
		/// </summary>
		public const string ALT_ENEMY_INFO = "_alt";

		/// <summary>
		/// マルチプレイのターン制限時間（秒）.
		/// </summary>
		public const int TURN_LIMIT_TIME = 30;

		/// <summary>
		/// 残り時間表示を始める秒数.
		/// </summary>
		public const int TURN_LIMIT_LITTLE_TIME = 10;

		/// <summary>
		/// 同じ効果音を続けて鳴らさない間隔（秒）.
		/// </summary>
		public const float GAP_TIME_SOUND = 0.1f;

		/// <summary>
		/// 同じヒットエフェクトを続けて出さない間隔（秒）.
		/// </summary>
		public const float GAP_TIME_EFFECT = 0.1f;
	}
}
