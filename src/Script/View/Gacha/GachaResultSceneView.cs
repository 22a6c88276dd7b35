/*
 * Shows the gacha result screen: one character icon per drawn result, laid out in a table, plus an
 * OK button. Setting GachaResultInfos rebuilds the icons. BeforeFadeIn plays the BGM and lays out
 * the table, and AfterFadeIn subscribes a click on each icon. OnEnableChanged subscribes the OK
 * button whenever the view becomes visible. Both clicks are handed to the Action properties, so
 * those must be assigned before the user can tap.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.Common;
using App.View.Common;
using App.Define;
using App.Manager;

using App.View.Character.Common;

namespace App.View.Gacha
{
    /// <summary>
    /// ガチャ結果画面ビュー
    /// </summary>
    public sealed class GachaResultSceneView : MonsumSceneViewBase
    {
        // 操作定義
        enum Controls
        {
            // テーブル
            [StringValue("Container/Panel/Table")] Table,
            [StringValue("BtnOK")] BtnOK
        }

        // キャラアイコンのScale
        static readonly Vector3 iconScale = new Vector3(0.8f, 0.8f);
        /// <summary>
        /// Filled by the GachaResultInfos setter and used by AfterFadeIn, so the results must be
        /// set before fade-in finishes.
        /// </summary>
        private CharacterIconView[] characterIconViews;

        /// <summary>
        /// ヘッダー表示フラグ
        /// </summary>
        public override bool ShowHeader { get { return false; } }

        /// <summary>
        /// フッター表示フラグ
        /// </summary>
        public override bool ShowFooter { get { return false; } }

        /// <summary>
        /// Returns true so the base class knows this view needs a relayout.
        /// </summary>
        public override bool NeedRelayout { get {  return true; } }

        /// <summary>
        /// ガチャ情報の取得とキャラクターアイコンの初期化
        /// </summary>
        public GachaResultInfo[] GachaResultInfos
        {
            set
            {
                {
                    // テーブル初期化
                    var tableGO = this.FindChildGO(Controls.Table);
                    // Old icons are cleared first, so each assignment replaces the previous
                    // results instead of appending to them. An empty array leaves an empty table.
                    tableGO.transform.DestroyChildren();

                    // キャラクター情報からキャラアイコンビューを作成
                    this.characterIconViews = value.Select(x => {
                         // キャラアイコンビューを生成
                         var result = CharacterIconView.CreateInstance(tableGO, x.character_info.IsRareStartLevel);
                         // Each icon is scaled to 0.8 on x and y. The z scale is 0 because the
                         // Vector3 constructor with two arguments leaves z at 0.
                         result.transform.localScale = iconScale;
                         result.CharacterInfo = x.character_info;
                         // A BoxCollider2D the size of the icon's widget makes the whole icon
                         // clickable. GetOrAddComponent avoids a second collider if the prefab
                         // already has one.
                         var bcol = result.GetOrAddComponent<BoxCollider2D>();
                         bcol.size = result.GetComponent<UIWidget>().localSize;
                         return result;
                     }).ToArray();
                }
            }
        }

        /// <summary>
        /// キャラクターアイコンクリック時イベント
        /// </summary>
        public Action<App.Api.DomainModel.CharacterInfo> OnClickCharacterIconView { get; set; }

        /// <summary>
        ///  OKボタンクリック時のイベント
        /// </summary>
        public Action OnClickBtnOK { get; set; }

        #region View 関連

        /// <summary>
        /// ビュー表示前処理(オーバライド)
        /// 基底クラス側であらかじめコールされています。
        /// </summary>
        public override void BeforeFadeIn()
        {
            // BGMPlay
            Singleton<SoundManager>.Instance.PlayBgm(BGMType.B0000Mypage, 1f, 1f, null);

            // Reposition lays the icons out in the table just before the screen fades in.
            var table = this.GetChildComponent<UITable>(Controls.Table);
            table.Reposition();
        }

        /// <summary>
        /// 表示状態変更時（オーバライド）
        /// MonsumSceneViewBase の設定により、非表示>表示、表示>非表示に切り替わったときにコールされるメソッド
        /// </summary>
        /// <param name="enable">表示が true、非表示が false</param>
        public override void OnEnableChanged(bool enable)
        {
            // The handler is only subscribed when the view turns visible. Nothing is done when it
            // turns hidden.
            if (enable) {

                // OKボタンを押した時のイベント
                this.GetChildComponent<MonsumButton>(Controls.BtnOK)
                     .OnClickAsObservableWithJustOnceCommonChain(this, 0.05)
                     .Subscribe(_ => {
                          // SE再生
                          Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button, 0);

                          // OKボタンクリック時のイベント
                          this.OnClickBtnOK();
                      })
                     .AddTo(this);
            }
        }

        /// <summary>
        /// ビュー表示後処理
        /// 基底クラス側であらかじめコールされています。
        /// </summary>
        public override void AfterFadeIn()
        {
            // The handler reads x.CharacterInfo at click time and passes it to
            // OnClickCharacterIconView, which must be assigned or the click throws.
            characterIconViews.ForEach(x => {

                // キャラクターアイコンタップ時のイベント
                x.GetComponent<UIWidget>()
                 .OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                 .Subscribe(_ => this.OnClickCharacterIconView(x.CharacterInfo))
                 .AddTo(this);
            });
        }
        #endregion
    }
}
