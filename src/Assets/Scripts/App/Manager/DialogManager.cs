using System;
using App.Define;
using App.Localize;
using App.View.Window;

namespace App.Manager
{
    /// <summary>
    /// ダイアログ（ポップアップ）を制御するマネージャークラス
    /// </summary>
    sealed class DialogManager
    {
        #region Singleton
        /// <summary>
        /// Created on first access. The public constructor still allows separate instances, which
        /// do not share the dialog tracked here.
        /// </summary>
        static DialogManager _instance;

        /// <summary>
        /// DialogManagerのインスタンス
        /// </summary>
        internal static DialogManager Instance
        {
            get
            {
                if (_instance == null) _instance = new DialogManager();
                return _instance;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogManager(){}
        #endregion Singleton

        /// <summary>
        /// DialogManagerで表示しているDialogView
        /// </summary>
        DialogView dialogView;

        /// <summary>
        /// DialogViewを表示しているかどうか
        /// </summary>
        internal bool IsOpened
        {
            // Stays true through the close animation, because the reference is cleared only in the
            // close-complete callback.
            get { return dialogView != null; }
        }

        /// <summary>
        /// OnShow Event
        /// </summary>
        internal Action OnShow { get; set; }

        /// <summary>
        /// OnClose Event
        /// </summary>
        internal Action OnClose { get; set; }

        /// <summary>
        /// メッセージダイアログを表示する
        /// 表示するのは[閉じる]ボタン 通常はこちらを使う、[OK]は特殊なメッセージのため
        /// </summary>
        /// <param name="message">Show message</param>
        /// <param name="onClickComplete">Action after the dialog is closed</param>
        /// <param name="animate">Enables animation for dialog display.</param>
        /// <param name="openSE">dialog open sound definition</param>
        internal void Show(LocalizationKey message, Action onClickComplete = null, bool animate = true, SEType openSE = SEType.None)
        {
            Show(MonsumLocalization.Get(message), LocalizationKey.btn_close, onClickComplete, animate, openSE);
        }
        internal void Show(string message, Action onClickComplete = null, bool animate = true, SEType openSE = SEType.None)
        {
            Show(message, LocalizationKey.btn_close, onClickComplete, animate, openSE);
        }
        /// <summary>
        /// [OK]ボタンが表示されるメッセージを表示する
        /// </summary>
        /// <param name="message">Show message</param>
        /// <param name="onClickComplete">Action after the dialog is closed</param>
        /// <param name="animate">Enables animation for dialog display.</param>
        /// <param name="openSE">dialog open sound definition</param>
        internal void ShowOK(LocalizationKey message, Action onClickComplete = null, bool animate = true, SEType openSE = SEType.None)
        {
            Show(MonsumLocalization.Get(message), LocalizationKey.btn_ok, onClickComplete, animate, openSE, PopupButtonBgType.BtnPositive);
        }
        internal void ShowOK(string message, Action onClickComplete = null, bool animate = true, SEType openSE = SEType.None)
        {
            Show(message, LocalizationKey.btn_ok, onClickComplete, animate, openSE, PopupButtonBgType.BtnPositive);
        }

        /// <summary>
        /// The single button closes the dialog first. onClickComplete runs only after the close
        /// animation ends, so code in it sees IsOpened false unless another dialog was shown in the
        /// meantime.
        /// </summary>
        internal void Show(string message, LocalizationKey buttonLabelKey, Action onClickComplete = null, bool animate = true, SEType openSE = SEType.None, PopupButtonBgType buttonBgType = PopupButtonBgType.BtnClose)
        {
            this.Show(message, new PopupButtonInfo
            {
                ButtonBgType = buttonBgType,
                TitleKey = buttonLabelKey,
                OnClick = () =>
                {
                    this.Close(animate, () =>
                    {
                        if (onClickComplete != null) onClickComplete();
                    });
                }
            }, null, animate, openSE);
        }

        /// <summary>
        /// [はい][いいえ]の確認ダイアログを表示する
        /// </summary>
        /// <param name="messageKey"></param>
        /// <param name="onClickPositiveButton">Process of clicked [Positive] buttons</param>
        /// <param name="animate">Enables animation for dialog display.</param>
        /// <param name="openSE">dialog open sound definition</param>
        internal void ShowConfirm(LocalizationKey messageKey, Action onClickPositiveButton, Action onClickNegativeButton = null, bool animate = true, SEType openSE = SEType.None)
        {
            ShowConfirm(MonsumLocalization.Get(messageKey), onClickPositiveButton, onClickNegativeButton, animate, openSE);
        }

        /// <summary>
        /// [はい][いいえ]の確認ダイアログを表示する
        /// </summary>
        /// <param name="message">Show message</param>
        /// <param name="onClickPositiveButton">Process of clicked [Positive] buttons</param>
        /// <param name="animate">Enables animation for dialog display.</param>
        /// <param name="openSE">dialog open sound definition</param>
        internal void ShowConfirm(string message, Action onClickPositiveButton, Action onClickNegativeButton = null, bool animate = true, SEType openSE = SEType.None)
        {
            // The positive action is used as given and does not call Close. Only the negative
            // button closes the dialog before running its callback.
            var positiveButton = new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnPositive, TitleKey = LocalizationKey.btn_yes, OnClick = onClickPositiveButton };
            var negativeButton = new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnNegative, TitleKey = LocalizationKey.btn_no, OnClick = () => Close(animate, onClickNegativeButton) };

            Show(message, positiveButton, negativeButton, animate, openSE);
        }

        /// <summary>
        /// ポップアップを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="positiveButton">肯定ボタンの情報</param>
        /// <param name="negativeButton">否定ボタンの情報</param>
        /// <param name="animate">Enables animation for dialog display.</param>
        /// <param name="openSE">dialog open sound definition</param>
        private void Show(string message, PopupButtonInfo positiveButton, PopupButtonInfo negativeButton = null, bool animate = true, SEType openSE = SEType.None)
        {
            // Call onShow EventAction
            if (OnShow != null) OnShow();

            // OnShow fires before the view exists. This assignment replaces any earlier reference,
            // so from here on Close acts only on the newest dialog.
            dialogView = DialogView.ShowDialog(message, positiveButton, negativeButton, animate, openSE);
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        /// <param name="animate">閉じるときにアニメーションさせるか。<c>true</c>ならアニメーションさせます。</param>
        /// <param name="onComplete"></param>
        private void Close(bool animate, Action onComplete = null)
        {
            // With no open dialog, nothing happens: neither OnClose nor onComplete is invoked.
            if (dialogView != null)
            {
                // Call onClose EventAction
                if (OnClose != null) OnClose();

                // The view is captured so the callback destroys the one that was closing, even if
                // a newer dialog has been assigned by then.
                var closingView = dialogView;
                closingView.Close(animate, () =>
                {
                    if (onComplete != null)
                    {
                        // Runs before the view is destroyed and before the reference is cleared.
                        onComplete();
                    }

                    NGUITools.Destroy(closingView.gameObject);
                    // Cleared only if no newer dialog took its place, so IsOpened stays true for a
                    // dialog shown during this close animation.
                    if (dialogView == closingView) dialogView = null;
                });
            }
        }
    }
}
