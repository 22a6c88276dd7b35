namespace App.View.Window
{
    /// <summary>
    /// ポップアップボタンの背景画像タイプ.
    /// </summary>
    public enum PopupButtonBgType
    {
        /// <summary>
        /// ok yesなど肯定的なボタン.
        /// </summary>
        [StringValue("btn_positive")]
        BtnPositive,
        /// <summary>
        /// cancelなど否定的なボタン.
        /// </summary>
        [StringValue("btn_negative")]
        BtnNegative,
        /// <summary>
        /// ポップアップのクローズボタン.
        /// </summary>
        [StringValue("btn_close")]
        BtnClose,
    }
}
