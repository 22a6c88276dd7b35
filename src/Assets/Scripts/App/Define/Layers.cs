/*
 * Unity layers are named by slot number with their layer names; slots 3, 6 and 7 are not listed.
 * Everything and Nothing share -1, so they compare equal, and converting -1 back to a name gives
 * only one of the two.
 */
namespace App.Define
{
	/// <summary>
	/// レイヤー定義（値はレイヤー番号）.
	/// </summary>
	public enum Layers
	{
		[StringValue("Default")]
		Default = 0,
		[StringValue("TransparentFX")]
		TransparentFX = 1,
		[StringValue("Ignore Raycast")]
		IgnoreRaycast = 2,
		[StringValue("Water")]
		Water = 4,
		[StringValue("UI")]
		UI = 5,
		[StringValue("Player")]
		Player = 8,
		[StringValue("Enemy")]
		Enemy = 9,
		[StringValue("Static")]
		Static = 10,
		[StringValue("EndWall")]
		EndWall = 11,
		[StringValue("Effects")]
		Effects = 12,
		[StringValue("PlayerEffects")]
		PlayerEffects = 13,
		[StringValue("UITop")]
		UITop = 14,
		[StringValue("Window")]
		Window = 15,
		[StringValue("Loading")]
		Loading = 16,
		/// <summary>
		/// レイヤーではない（NameToLayer は -1 を返す）.
		/// </summary>
		[StringValue("Everything")]
		Everything = -1,
		/// <summary>
		/// レイヤーではない（GetMask は 0 を返す）.
		/// </summary>
		[StringValue("Nothing")]
		Nothing = -1,
	}
}
