namespace App.Define
{
	/// <summary>
	/// 各画面共通のUIで使用する定数定義クラス.
	/// </summary>
	public static class UiDefine
	{
		/// <summary>
		/// 元となるタッチエフェクトが持つアニメーションの再生時間の秒数.
		/// </summary>
		public const float TouchDownEffectDuration = 0.2f;

		/// <summary>
		/// ウィンドウの基本横幅（iPhone基準）.
		/// </summary>
		public const int WindowBaseWidth = 640;

		/// <summary>
		/// ウィンドウの基本縦幅（iPhone基準）.
		/// </summary>
		public const int WindowBaseHeight = 1136;

		/// <summary>
		/// APIエラーポップアップのDepth値.
		/// </summary>
		public const int APIErrorPopupDepth = 290;
	}
}
