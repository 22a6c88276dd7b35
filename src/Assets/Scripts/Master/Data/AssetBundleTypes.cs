/*
 * Asset bundle kinds run 0 to 2 in declaration order, and each carries its directory name as a
 * string value.
 */
namespace App.Data {
	/// <summary>
	/// アセットバンドルの種類（StringValue は保存・ダウンロード先のディレクトリ名）.
	/// </summary>
	public enum AssetBundleTypes {
		[StringValue("character")]
		Character,
		[StringValue("item")]
		Item,
		[StringValue("other")]
		Other,
	}
}
