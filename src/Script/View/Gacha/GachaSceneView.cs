/*
 * Builds the gacha list screen: one GachaRowView per gacha plus a guide link view, stacked in a
 * scrollable table. SetData must run first, because it caches the scroll view, table and arrow and
 * creates the rows that the fade-in methods measure. BeforeFadeIn computes a scroll threshold,
 * shows the down arrow only while the list sits above it, and can scroll to a preselected gacha.
 * AfterFadeIn anchors the arrow and starts its bouncing tween.
 */
using System;
using System.Linq;
using UnityEngine;

using App.Api.DomainModel;
using App.Common;
using App.View.Common;

namespace App.View.Gacha
{
    /// <summary>
    /// ガチャ画面ビュー
    /// </summary>
    public sealed class GachaSceneView : MonsumSceneViewBase
    {
        enum Controls
        {
            // ドラッグエリア
            [StringValue("DragArea")] DragArea,

            // スクロールビュー
            [StringValue("ScrollView")] ScrollView,
            [StringValue("ScrollView/Table")] Table,
            [StringValue("Panel/ScrollArrow")] ScrollArrow,
        }

        /// <summary>
        /// Kept so BeforeFadeIn can find the row index of the selected gacha.
        /// </summary>
        GachaBaseInfo[] gachaBaseInfos;

        GachaBaseInfo selectGachaBaseInfo;

        // 誘導リンクビュー
        CharacterGuideLinkView guideLinkView;

        // スクロール矢印のTweenAnimation
        private TweenPosition ScrollArrowtweenPosition
        {
            get
            {
                // Each access reconfigures the tween from the arrow's current position to 5 units
                // below it, with 0.5 s ping-pong. It is left disabled until it is played.
                var result = this.scrollArrowGO.GetOrAddComponent<TweenPosition>();
                result.enabled = false;
                result.from = this.scrollArrowGO.transform.localPosition;
                result.to = this.scrollArrowGO.transform.localPosition - new Vector3(0, ArrowAnimationDiff, 0);
                result.style = UITweener.Style.PingPong;
                result.duration = 0.5f;
                return result;
            }
        }

        // スクロール矢印表示位置
        private const int ArrowBottomPosition = 105; // 底辺
        /// <summary>
        /// Tween offset used by ScrollArrowtweenPosition; the arrow's bottom anchor offset is
        /// ArrowBottomPosition.
        /// </summary>
        private const int ArrowAnimationDiff = 5; // アニメーション移動差分

        GameObject scrollArrowGO;

        // スクロールビュー
        UIScrollView uiScroll;

        // Tableビュー
        UITable uiTable;

        /// <summary>
        /// データを取得してレイアウト
        /// </summary>
        /// <param name="gachaBaseInfos"></param>
        /// <param name="dataGetTime"></param>
        /// <param name="onClickDetail"></param>
        /// <param name="onClickOnce"></param>
        /// <param name="onClickContinuous"></param>
        /// <param name="onEndGacha"></param>
        /// <param name="selectGachaBaseInfo"></param>
        public void SetData(GachaBaseInfo[] gachaBaseInfos, long dataGetTime, Action<GachaBaseInfo> onClickDetail,
                            Action<GachaBaseInfo> onClickOnce, Action<GachaBaseInfo> onClickContinuous, Action onEndGacha, GachaBaseInfo selectGachaBaseInfo)
        {
            // These fields are assigned here and nowhere else, so BeforeFadeIn and AfterFadeIn
            // depend on SetData having been called.
            this.gachaBaseInfos = gachaBaseInfos;
            this.selectGachaBaseInfo = selectGachaBaseInfo;
            this.uiScroll = this.GetChildComponent<UIScrollView>(Controls.ScrollView);
            this.uiTable = this.GetChildComponent<UITable>(Controls.Table);
            this.scrollArrowGO = this.FindChildGO(Controls.ScrollArrow);

            // 初期化
            uiTable.transform.DestroyChildren();

            // データからガチャ画面一覧表示用ビューを作成
            gachaBaseInfos.ForEach(x => { GachaRowView.CreateInstance(this.uiTable.gameObject, x, dataGetTime, onClickDetail, onClickOnce, onClickContinuous, onEndGacha); });

            // 誘導リンクビューを作成
            this.guideLinkView = CharacterGuideLinkView.CreateInstance(this.uiTable.gameObject);

            // Table の配置位置を更新する
            this.uiTable.Reposition();

            // ScrollView を移動させる
            this.uiScroll.ResetPosition();

            // スクロールできない場合はドラッグ無効化
            {
                // The guide link view is itself a child of the table, so at most one child means
                // at most the link and no gacha rows. In that case dragging is switched off.
                if (uiTable.transform.childCount <= 1) {
                    this.FindChildGO(Controls.DragArea).SetActive(false);
                    uiTable.GetComponentsInChildren<UIDragScrollView>().ForEach(x => { x.enabled = false; });
                }
            }
        }

        #region View関連

        /// <summary>
        /// ビュー表示前処理(オーバライド)
        /// 基底クラス側であらかじめコールされています。
        /// </summary>
        public override void BeforeFadeIn()
        {
            // UI パネルのスクロールコールバックを設定
            var rowView = this.uiTable.GetComponentInChildren<GachaRowView>();
            // The height of the first row plus table padding serves as the height of every row.
            var uiPanel = this.uiScroll.GetComponent<UIPanel>();
            var widgetHeight = rowView.WidgetHeight + uiTable.padding.y;
            var tableCount = this.uiTable.transform.childCount.Prev(2);
            // elementPosY is the scroll y below which the arrow stays visible. For example, rows
            // 190 with padding 10 give 200; with tableCount 3, clip softness 4 and view height
            // 500, the result is 600 + 8 - 300 = 308, and the line below adds 30 + the guide
            // height.
            var elementPosY = widgetHeight * tableCount
                              + uiPanel.clipSoftness.y * 2
                              - (uiPanel.GetViewSize().y - widgetHeight);

            // 誘導リンクビューがある分の位置調整
            elementPosY += uiTable.padding.y * tableCount + this.guideLinkView.WidgetHeight;

            // The arrow is updated only when the list can scroll vertically, and is otherwise left
            // as it is.
            uiScroll.onMomentumMove = (() => {
                var posY = this.uiScroll.gameObject.transform.localPosition.y;
                if (this.uiScroll.canMoveVertically) {
                    this.scrollArrowGO.SetActive(posY < elementPosY);
                }
            });

            // ガチャ画面を開いた際にスクロール表示位置が指定のガチャに移動
            if (this.selectGachaBaseInfo != null) {
                // The selected gacha is matched by gacha_key, and the scroll moves by that many
                // row heights.
                int index = this.gachaBaseInfos.IndexWhere(x => x.gacha_key == this.selectGachaBaseInfo.gacha_key);

                this.uiScroll.MoveRelative(new Vector3(0f, widgetHeight * index));
            }

            // The callback is run once by hand so the arrow matches the starting position before
            // any scroll momentum occurs.
            this.uiScroll.onMomentumMove();
        }

        public override void AfterFadeIn()
        {
            // スクロールアローのアニメーション再生
            var uiWidget = this.scrollArrowGO.GetComponent<UIWidget>();
            // The arrow is placed ArrowBottomPosition above this view's bottom, with its top one
            // widget height higher.
            uiWidget.bottomAnchor.Set(this.transform, 0, ArrowBottomPosition);
            uiWidget.topAnchor.Set(this.transform, 0, ArrowBottomPosition + uiWidget.height);
            uiWidget.ResetAndUpdateAnchors();
            // Anchors are applied once and then cleared, so they do not pull the arrow back while
            // the tween moves it.
            uiWidget.ClearAnchors();
            // The tween getter reads the position just set, so the bounce runs from there
            // downward.
            iTweenWrapper.Play(this.ScrollArrowtweenPosition, false, null);
        }

        #endregion
    }
}
