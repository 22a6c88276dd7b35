namespace App.Define
{
	/// <summary>
	/// フッターメニューのページ（値はホーム画面のページ番号）.
	/// </summary>
	public enum FooterMenuPages
	{
		MyPage = 0,
		Character,
		Shop,
		Gacha,
		Setting,
		/// <summary>
		/// ページ未選択.
		/// </summary>
		HOME,
	}
}
