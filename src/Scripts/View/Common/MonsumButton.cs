/*
 * An NGUI button with a settable alias for isEnabled and a free integer tag for callers.
 */
namespace App.View.Common
{
    /// <summary>
    /// アプリ共通のボタン.
    /// </summary>
    public class MonsumButton : UIButton
    {
        /// <summary>ボタンを押せるか</summary>
        public bool InteractionEnabled
        {
            get { return this.isEnabled; }
            set { this.isEnabled = value; }
        }

        /// <summary>呼び出し側が自由に使う識別値</summary>
        public int BtnTag { get; set; }
    }
}
