/*
 * Jingles carry their file names. Values start at 0 and rise by one, so inserting an entry in the
 * middle shifts the number of every entry after it.
 */
namespace App.Define
{
	/// <summary>
	/// ジングル定義（StringValue はファイル名）.
	/// </summary>
	public enum JingleType
	{
		[StringValue("j1000_start")]
		J1000Start = 0,
		[StringValue("j1001_win")]
		J1001Win,
		[StringValue("j1002_lose")]
		J1002Lose,
		[StringValue("j1003_boss_encount")]
		J1003BossEncount,
		[StringValue("j1004_gameover")]
		J1004Gameover,
		[StringValue("j2000_result_rankup")]
		J2000ResultRankup,
		[StringValue("j4000_jobchange")]
		J4000Jobchange,
		[StringValue("j4001_greadup")]
		J4001Greadup,
		[StringValue("j5000_zoom")]
		J5000Zoom,
	}
}
