/*
 * Music tracks carry their file names; None is 0 and has no file name, and the other values count
 * up from 1 in declaration order.
 */
namespace App.Define
{
	/// <summary>
	/// BGM定義（StringValue はファイル名、値は 0 から連番）.
	/// </summary>
	public enum BGMType
	{
		None = 0,
		[StringValue("b0000_mypage")]
		B0000Mypage,
		[StringValue("b1000_normal")]
		B1000Normal,
		[StringValue("b8000_opening")]
		B8000Opening,
	}
}
