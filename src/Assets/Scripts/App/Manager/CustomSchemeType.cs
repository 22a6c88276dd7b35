namespace App.Manager
{
    /// <summary>
    /// CustomSchemeURLリクエストパラメータ
    /// Unity側からiOS側へのメソッドコールインターフェースのパラメータ.
    /// </summary>
    public enum CustomSchemeType
    {
        /// <summary>
        /// None is 0, so a field of this type that was never assigned holds None.
        /// </summary>
        None                = 0,
        LineMultiPlayInvite = 1,    // マルチプレイ時のLINE招待
    }
}
