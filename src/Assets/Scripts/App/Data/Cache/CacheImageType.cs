/*
 * Member names, not numbers, are used as cache keys, so renaming a member loses the images already
 * cached under the old name.
 */
namespace App.Data.Cache
{
	/// <summary>
	/// キャッシュする画像の種類（名前は保存キーに使う）.
	/// </summary>
	public enum CacheImageType
	{
		EventBanner,
		GachaBanner,
		GachaImage,
		Mission,
	}
}
