using App.Util;

namespace App.Define
{
	/// <summary>
	/// タグ定義.
	/// </summary>
	public enum Tags
	{
		/// <summary>
		/// Untagged.
		/// </summary>
		[StringValue("Untagged")]
		Untagged = 0,

		/// <summary>
		/// Respawn.
		/// </summary>
		[StringValue("Respawn")]
		Respawn,

		/// <summary>
		/// Finish.
		/// </summary>
		[StringValue("Finish")]
		Finish,

		/// <summary>
		/// EditorOnly.
		/// </summary>
		[StringValue("EditorOnly")]
		EditorOnly,

		/// <summary>
		/// MainCamera.
		/// </summary>
		[StringValue("MainCamera")]
		MainCamera,

		/// <summary>
		/// Player.
		/// </summary>
		[StringValue("Player")]
		Player,

		/// <summary>
		/// GameController.
		/// </summary>
		[StringValue("GameController")]
		GameController,

		/// <summary>
		/// Enemy.
		/// </summary>
		[StringValue("Enemy")]
		Enemy,

		/// <summary>
		/// UIRoot.
		/// </summary>
		[StringValue("UIRoot")]
		UIRoot,

		/// <summary>
		/// Attack.
		/// </summary>
		[StringValue("Attack")]
		Attack,

		/// <summary>
		/// カメラのUIを表示するためのTag.
		/// </summary>
		[StringValue("CameraUI")]
		CameraUI,

		/// <summary>
		/// 爆破するオブジェクトに設定
		/// </summary>
		[StringValue("Exploder")]
		Exploder,

		/// <summary>
		/// 壁.
		/// </summary>
		[StringValue("Wall")]
		Wall,

		/// <summary>
		/// 一時エフェクトタグ.
		/// </summary>
		[StringValue("FxTemporaire")]
		FxTemporaire,

		/// <summary>
		/// 地面に追加
		/// </summary>
		[StringValue("Ground")]
		Ground,

		/// <summary>
		/// インタラクティブオブジェクト.
		/// </summary>
		[StringValue("UseObject")]
		UseObject,

		/// <summary>
		/// 破壊できる壁.
		/// </summary>
		[StringValue("WallDestructible")]
		WallDestructible,

		/// <summary>
		/// UI.
		/// </summary>
		[StringValue("UnitsUI")]
		UnitsUI,

		/// <summary>
		/// バトルのカメラに使用するタグ.
		/// </summary>
		[StringValue("BattleCamera")]
		BattleCamera,

		/// <summary>
		/// チルなどオブジェクトを配置し走ることが出来る床オブジェクト.
		/// </summary>
		[StringValue("SpecialGround")]
		SpecialGround,

		/// <summary>
		/// ステージ終了の判定に使用する壁
		/// </summary>
		[StringValue("EndWall")]
		EndWall,

		/// <summary>
		/// バトルUI.
		/// </summary>
		[StringValue("UIRootBattle")]
		UIRootBattle,

		/// <summary>
		/// 地面.
		/// </summary>
		[StringValue("GroundPrefab")]
		GroundPrefab,

		/// <summary>
		/// バックグラウンド.
		/// </summary>
		[StringValue("Background")]
		Background,

		/// <summary>
		/// マップの範囲.
		/// </summary>
		[StringValue("MapWin")]
		MapWin,

		/// <summary>
		/// ガイド.
		/// </summary>
		[StringValue("Guide")]
		Guide,

		/// <summary>
		/// バトルバックグラウンドUI
		/// </summary>
		[StringValue("BackUIRootBattle")]
		BackUIRootBattle,

		/// <summary>
		/// マッププレハブ.
		/// </summary>
		[StringValue("MapPrefab")]
		MapPrefab,
	}
}
