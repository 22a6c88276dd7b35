namespace App.Define
{
	/// <summary>
	/// 外部URL定義.
	/// </summary>
	public static class ExternalUrlDefine
	{
		/// <summary>
		/// データ引き継ぎ（バックアップ）ページ.
		/// </summary>
		public const string BackupUrl = "http://game.example/webview/backup.html";

		/// <summary>
		/// データ引き継ぎ（復元）ページ.
		/// </summary>
		public const string RestoreUrl = "http://game.example/webview/restore.html";

		/// <summary>
		/// お知らせページ.
		/// </summary>
		public const string OshiraseUrl = "http://game.example/webview/oshirase.html";

		/// <summary>
		/// ヘルプページ（StringValue はURL）.
		/// </summary>
		public enum HelpUrls
		{
			[StringValue("http://game.example/help.html")]
			Top,
		}
	}
}
