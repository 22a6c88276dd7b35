/*
 * Renaming a member must also rename both the matching scene and its class.
 */
namespace App.Define
{
	/// <summary>
	/// シーン定義（名前はシーン名とそのシーンクラス名）.
	/// </summary>
	public enum SceneTypes
	{
		TitleScene,
		DownloadScene,
		MainScene,
		StagePreparationScene,
		BattleScene,
		BattleResultScene,
		GachaScene,
		MedalExchangeScene,
		FriendScene,
	}
}
