namespace App.View.Common
{
    /// <summary>
    /// ゲーム用フォントで表示するラベル.
    /// </summary>
    public class MonsumGameFontLabel : UILabel
    {
    }
}
