/*
 * Shows a scrollable list of information buttons, one of which raises OnClickBtnPurchaseLog while
 * the rest open pages. Init lays out the table and resets the scroll, and OnEnableChanged wires
 * the buttons each time the view is shown. The backup and contact buttons open their address in
 * the external browser, and the others open it in the in-app web popup with the current Unix time
 * appended as a query value.
 */
using System;
using App.Data.Cache;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Setting {
    sealed class ImportantTermSceneView : MonsumSceneViewBase {
        /// <summary>
        /// Controls
        /// </summary>
        private enum Controls {
            [StringValue("Container/Scroll/ScrollView")]
            ScrollView,
            [StringValue("Container/Scroll/ScrollView/Table")]
            Table,
            [StringValue("Container/Scroll/ScrollView/Table/BtnBackup")]
            BtnBackup,            
            [StringValue("Container/Scroll/ScrollView/Table/BtnContact")]
            BtnContact,
            [StringValue("Container/Scroll/ScrollView/Table/BtnTermsOfUse")]
            BtnTermsOfUse,
            [StringValue("Container/Scroll/ScrollView/Table/BtnPrivacyPolicy")]
            BtnPrivacyPolicy,
            [StringValue("Container/Scroll/ScrollView/Table/BtnRegulations")]
            BtnRegulations,
            [StringValue("Container/Scroll/ScrollView/Table/BtnCopyright")]
            BtnCopyright,
            [StringValue("Container/Scroll/ScrollView/Table/BtnCredit")]
            BtnCredit,
            [StringValue("Container/Scroll/ScrollView/Table/BtnPurchaseLog")]
            BtnPurchaseLog,
        }

        /// <summary>
        /// ヘッダータイトル
        /// </summary>
        public override string HeaderTitle {
            get {
                return MonsumLocalization.Get(LocalizationKey.important_term_title);
            }
        }

        /// <summary>
        /// 購入履歴ボタンイベント
        /// </summary>
        public Action OnClickBtnPurchaseLog { get; set; }

        /// <summary>
        /// 初期処理
        /// </summary>
        public override void Init() {
            this.GetChildComponent<UITable>(Controls.Table).Reposition();
            // The scroll position is reset after the table layout so it uses the laid-out rows.
            this.GetChildComponent<UIScrollView>(Controls.ScrollView).ResetPosition();
        }

        /// <summary>
        /// 表示状態に応じた処理
        /// </summary>
        public override void OnEnableChanged(bool enable) {
            if (!enable) {
                return;
            }

            // Takes one click and ends on disable; because it is rebuilt on every enable, the
            // button answers once per showing.
            this.GetChildComponent<MonsumButton>(Controls.BtnPurchaseLog).OnClickAsObservable(0.05f).FirstOrDefault().TakeUntilDisable(this).Subscribe(_ => {
                this.OnClickBtnPurchaseLog();
            }).AddTo(this);

            // The backup address is read from cached user data at each enable.
            this.InitOpenUrlButton(Controls.BtnBackup, LocalizationKey.backup, MonsumCache.UserData.BackupUrl);
            this.InitOpenUrlButton(Controls.BtnContact, LocalizationKey.contact, "http://www.game-portal.example/help.html");
            this.InitOpenUrlButton(Controls.BtnTermsOfUse, LocalizationKey.terms_of_use, "http://www.game-portal.example/webview/agreement.html");
            this.InitOpenUrlButton(Controls.BtnPrivacyPolicy, LocalizationKey.privacy_policy, "http://www.game-portal.example/webview/privacypolicy.html");
            this.InitOpenUrlButton(Controls.BtnRegulations, LocalizationKey.regulations, "http://www.game-portal.example/webview/legal_notices_about_settlement.html");
            this.InitOpenUrlButton(Controls.BtnCopyright, LocalizationKey.copyright, "http://www.game-portal.example/webview/copyrights.html");
            this.InitOpenUrlButton(Controls.BtnCredit, LocalizationKey.credit, "http://www.game-portal.example/webview/credit.html");
        }

        private void InitOpenUrlButton(Controls control, LocalizationKey title, string url)
        {
            this.GetChildComponent<MonsumButton>(control).OnClickAsObservableWithRepeatCommonChain(this, 0.05f, 1d).Subscribe(_ => {
                // Only contact and backup go to the external browser; every other button uses the
                // in-app web popup.
                if (control == Controls.BtnContact || control == Controls.BtnBackup)
                {
                    Application.OpenURL(url);
                } else {
                    // Appends the current Unix time as the times value, e.g. a time of 12345 gives
                    // the address followed by "?times=12345".
                    PopupManager.Instance.ShowWeb(title, string.Format("{0}?times={1}", url, DateTimeUtil.UnixNow));
                }
            }).AddTo(this);
        }
    }
}
