/*
 * Provides one loading overlay that persists for the whole app. Instance reuses a LoadingView
 * already in the scene or instantiates the prefab. Awake destroys any other copy and keeps the
 * chosen one across scene loads. Setting LoadingType is the single entry point: it shows or hides
 * the overlay, disposes the running animations, restores the panel depth, and picks the background
 * and text anchors. It then restarts the dot, fairy and tips animations for the new type. Each
 * animation stops when the object is disabled. TipsPagination supplies the tips filtered by
 * category and chooses which page to show.
 */
using App.Define;
using App.Define.Resource;
using App.View.Common;
using App.Api.DomainModelDecorator;
using App.Data.Cache;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using App.Common;
using App.Api.DomainModel;
using System.Linq;
using App.Api.EnumModel;

namespace App.View
{
    /// <summary>
    /// ロードビュークラス
    /// </summary>
    public sealed class LoadingView : MonsumViewBase
    {
        /// <summary>設計上の深度</summary>
        const int DefaultPanelDepth = 100;
        /// <summary>シングルトンインスタンス</summary>
        static LoadingView _instance = null;
        /// <summary>プレハブパス</summary>
        static readonly string PrefabPath = PrefabDirectoryPath.ViewLoading.StringValue() + typeof(LoadingView).Name;
        /// <summary>ロードタイプ</summary>
        public enum LoadingTypes
        {
            /// <summary>画面表示しない</summary>
            None,
            /// <summary>シーン読み込み時</summary>
            Scene,
            /// <summary>短期間なので軽くする</summary>
            Short,
            /// <summary>戦闘開始時</summary>
            BattleStart,
            /// <summary>戦闘終了時</summary>
            BattleEnd,
        }

        /// <summary>コントロール一覧</summary>
        enum Controls
        {
            [StringValue("Camera")]
            Camera,
            [StringValue("Container/SpriteBackground")]
            BackgroundSprite,
            [StringValue("Container/SpriteBackgroundShort")]
            BackgroundSpriteShort,
            [StringValue("Container/LoadingText")]
            LoadingText,
            [StringValue("Container/LoadingText/NowLoading")]
            LoadingTextNowLoading,
            [StringValue("Container/LoadingText/Downloading")]
            LoadingTextDownloading,
            [StringValue("Container/LoadingText/Connecting")]
            LoadingTextConnecting,
            [StringValue("Container/LoadingText/Dot1")]
            LoadingTextDot1,
            [StringValue("Container/LoadingText/Dot2")]
            LoadingTextDot2,
            [StringValue("Container/LoadingText/Dot3")]
            LoadingTextDot3,
            [StringValue("Container/LoadingCircle")]
            LoadingCircle,
            [StringValue("Container/LoadingCircle/Sprite")]
            LoadingCircleSprite,
            [StringValue("Container/FairyIcon")]
            FairyIcon,
            [StringValue("Container/Tips")]
            Tips,
            [StringValue("Container/Tips/BackgroundFairy")]
            TipsFairySprite,
            [StringValue("Container/Tips/BackgroundSprite")]
            TipsBackgroundSprite,
            [StringValue("Container/Tips/TextTitle")]
            TipsTitleText,
            [StringValue("Container/Tips/TextBody")]
            TipsBodyText,
        }

        /// <summary>レイヤータイプ</summary>
        protected override Layers LayerType { get { return Layers.Loading; } }

        /// <summary>パネルデプス</summary>
        protected override int PanelDepth
        {
            get { return DefaultPanelDepth; }
        }

        /// <summary>通信中かどうか</summary>
        public bool IsConnecting
        {
            // This flag is independent of LoadingType, and changing the type does not reset it.
            set { this.FindChildGO(Controls.LoadingTextConnecting).SetActive(value); }
        }

        /// <summary>ロードタイプ</summary>
        private LoadingTypes _loadingType;
        /// <summary>ロードタイプ</summary>
        public LoadingTypes LoadingType
        {
            get { return this._loadingType; }
            set
            {
                this._loadingType = value;

                // 表示状態
                this.gameObject.SetActive(value != LoadingTypes.None);
                // Old subscriptions are disposed before new ones start, so two sets of animations
                // never run at once. Setting None also disables the object, which ends the
                // TakeUntilDisable streams.
                DisposeAll();

                // デプスの修正
                gameObject.GetComponent<UIPanel>().depth = DefaultPanelDepth;

                // 背景のサイズ
                GameObject backgroundSprite = this.FindChildGO(Controls.BackgroundSprite);
                // Scene, BattleStart and BattleEnd use the full background, Short uses the short
                // one, and None hides both.
                backgroundSprite.SetActive(value != LoadingTypes.None && value != LoadingTypes.Short);
                GameObject backgroundSpriteShort = this.FindChildGO(Controls.BackgroundSpriteShort);
                backgroundSpriteShort.SetActive(value == LoadingTypes.Short);
                UIWidget loadingText = this.GetChildComponent<UIWidget>(Controls.LoadingText);

                // The full-screen types place the text in a band 40 to 98 units above the bottom
                // edge. Short centres it in a band 58 units tall, from −29 to +29 around the
                // middle. None leaves the anchors unchanged.
                switch (value)
                {
                    case LoadingTypes.Scene:
                    case LoadingTypes.BattleStart:
                    case LoadingTypes.BattleEnd:
                        loadingText.bottomAnchor.relative = 0f;
                        loadingText.bottomAnchor.absolute = 40;
                        loadingText.topAnchor.relative = 0f;
                        loadingText.topAnchor.absolute = 98;
                        break;
                    case LoadingTypes.Short:
                        loadingText.bottomAnchor.relative = 0.5f;
                        loadingText.bottomAnchor.absolute = -29;
                        loadingText.topAnchor.relative = 0.5f;
                        loadingText.topAnchor.absolute = 29;
                        break;
                }

                // アニメーション
                StartDotAnimation(value);
                StartFairyMoveAnimation(value);
                StartTipsPagination(value);
            }
        }

        /// <summary>シングルトンインスタンス</summary>
        public static LoadingView Instance
        {
            get
            {
                if (_instance == null)
                {
                    // A copy already present in the scene is preferred. The prefab is instantiated
                    // only when none is found.
                    _instance = FindObjectOfType<LoadingView>();
                    if (_instance == null)
                    {
                        GameObject prefab = Resources.Load<GameObject>(PrefabPath);
                        GameObject go = GameObject.Instantiate(prefab);
                        go.name = typeof(LoadingView).Name;
                        _instance = go.GetComponent<LoadingView>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 短いロードの表示のOverload。深度を設定可能。
        /// </summary>
        /// <param name="panelDepth"></param>
        public void ShowShortLoadingTopDepth(int panelDepth = 290)
        {
            this.LoadingType = LoadingTypes.Short;
            // The depth must be set after LoadingType, because the setter resets depth to 100; the
            // other order would lose the override.
            gameObject.GetComponent<UIPanel>().depth = panelDepth;
        }

        void Awake()
        {
            // If the getter resolves to a different instance, this copy is destroyed, so only one
            // overlay survives.
            if (this != Instance)
            {
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// DOT部分のアニメーションのスタート
        /// ロードタイプによって位置の差をつける
        /// </summary>
        /// <param name="loadingType">ロードタイプ</param>
        private void StartDotAnimation(LoadingTypes loadingType)
        {
            UISprite dot1GO = this.GetChildComponent<UISprite>(Controls.LoadingTextDot1);
            UISprite dot2GO = this.GetChildComponent<UISprite>(Controls.LoadingTextDot2);
            UISprite dot3GO = this.GetChildComponent<UISprite>(Controls.LoadingTextDot3);
            dot1GO.gameObject.SetActive(false);
            dot2GO.gameObject.SetActive(false);
            dot3GO.gameObject.SetActive(false);
            // For None, all dots stay hidden and no timer starts.
            if (loadingType == LoadingTypes.None)
            {
                return;
            }
            GameObject nowLoadingGO = this.FindChildGO(Controls.LoadingTextNowLoading);
            GameObject downloadingGO = this.FindChildGO(Controls.LoadingTextDownloading);
            nowLoadingGO.SetActive(true);
            downloadingGO.SetActive(false);
            // All three dots are re-anchored to the NowLoading text, which is shown while
            // Downloading is hidden.
            dot1GO.SetAnchor(nowLoadingGO);
            dot2GO.SetAnchor(nowLoadingGO);
            dot3GO.SetAnchor(nowLoadingGO);
            dot1GO.ResetAndUpdateAnchors();
            dot2GO.ResetAndUpdateAnchors();
            dot3GO.ResetAndUpdateAnchors();
            dotAnimation =
                Observable.Interval(System.TimeSpan.FromSeconds(0.5))
                    .TakeUntilDisable(this)
                    .Subscribe(tick =>
                    {
                        // Ticks arrive every 0.5 seconds. Ticks 1, 2 and 3 add one dot each and
                        // earlier dots stay visible. Tick 0 clears all three, giving a two-second
                        // "..." cycle.
                        if (tick % 4 == 1)
                        {
                            dot1GO.gameObject.SetActive(true);
                        }
                        else if (tick % 4 == 2)
                        {
                            dot2GO.gameObject.SetActive(true);
                        }
                        else if (tick % 4 == 3)
                        {
                            dot3GO.gameObject.SetActive(true);
                        }
                        else if (tick % 4 == 0)
                        {
                            dot1GO.gameObject.SetActive(false);
                            dot2GO.gameObject.SetActive(false);
                            dot3GO.gameObject.SetActive(false);
                        }
                    })
                    .AddTo(this);
        }
        IDisposable dotAnimation;

        /// <summary>
        /// アイコンが移動するアニメーションのスタート
        /// </summary>
        /// <param name="loadingType">ロードタイプ</param>
        private void StartFairyMoveAnimation(LoadingTypes loadingType)
        {
            UIWidget fairyIcon = this.GetChildComponent<UIWidget>(Controls.FairyIcon);
            // The moving fairy icon appears only for Scene loads.
            if (loadingType != LoadingTypes.Scene)
            {
                fairyIcon.gameObject.SetActive(false);
                return;
            }
            fairyIcon.gameObject.SetActive(true);
            // Both horizontal anchors move by the same step, so the 104-unit gap between them
            // stays constant while the icon moves.
            fairyIcon.leftAnchor.relative = 1f;
            fairyIcon.leftAnchor.absolute = 0;
            fairyIcon.rightAnchor.relative = 1f;
            fairyIcon.rightAnchor.absolute = -104;
            fairyIcon.ResetAndUpdateAnchors();
            switch (loadingType)
            {
                case LoadingTypes.Scene:
                    fairyIcon.bottomAnchor.relative = 0f;
                    fairyIcon.bottomAnchor.absolute = 114;
                    fairyIcon.topAnchor.relative = 0f;
                    fairyIcon.topAnchor.absolute = 226;
                    break;
            }
            this.fairyMoveAnimation =
                Observable.EveryFixedUpdate()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // The icon moves 2 units per fixed update. Starting from −104, the right
                        // anchor reaches −642 after 269 steps, and the next update snaps the icon
                        // back to its start.
                        if (fairyIcon.rightAnchor.absolute < -640) // 画面左下の辺りまで来たらもとの位置に戻す
                        {
                            fairyIcon.leftAnchor.absolute = 0;
                            fairyIcon.rightAnchor.absolute = -104;
                        }
                        else
                        {
                            fairyIcon.leftAnchor.absolute -= 2;
                            fairyIcon.rightAnchor.absolute -= 2;
                        }
                        fairyIcon.ResetAndUpdateAnchors();
                    })
                    .AddTo(this);
        }
        private IDisposable fairyMoveAnimation;

        /// <summary>
        /// Tipsアニメーション
        /// </summary>
        /// <param name="loadingType">ロードタイプ</param>
        private void StartTipsPagination(LoadingTypes loadingType)
        {
            GameObject tipsFairySprite = this.FindChildGO(Controls.TipsFairySprite);
            UIWidget tips = this.GetChildComponent<UIWidget>(Controls.Tips);
            tipsFairySprite.SetActive(false);
            tips.gameObject.SetActive(false);
            // Tips are shown only when a battle starts or ends.
            if (loadingType != LoadingTypes.BattleStart && loadingType != LoadingTypes.BattleEnd)
            {
                return;
            }
            TipsCategory tipsCategory = TipsCategory.all; // カテゴリ 非表示になったので、先頭のを使う
            var tipsPg = new TipsPagination(MonsumCache.StaticData.tips_infos, tipsCategory);
            // With no matching tips, the panel stays hidden and CurrentItem is never read.
            if (tipsPg.Count == 0)
            {
                return;
            }
            // The fairy backdrop of the tips panel is used only at battle start.
            tipsFairySprite.SetActive(loadingType == LoadingTypes.BattleStart);
            UILabel tipsTitleText = this.GetChildComponent<UILabel>(Controls.TipsTitleText);
            UILabel tipsBodyText = this.GetChildComponent<UILabel>(Controls.TipsBodyText);
            tipsTitleText.text = tipsPg.CurrentItem.title;
            tipsBodyText.text = tipsPg.CurrentItem.body;
            TweenAlpha tipsTweenAlpha = this.GetChildComponent<TweenAlpha>(Controls.Tips);
            tips.gameObject.SetActive(true);
            // The panel starts fully transparent, and the first tween play is given a one-second
            // delay.
            tips.alpha = 0f;
            tipsTweenAlpha.delay = 1f;

            iTweenWrapper.Play(tipsTweenAlpha, false, () =>
            {
                // Taps are polled only after the first tween has finished, so input before that is
                // ignored.
                tipsPagination = Observable.EveryUpdate()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // A press of the primary mouse button anywhere on screen turns the page.
                        if (Input.GetMouseButtonDown(0))
                        {
                            // The delay is cleared so that page turns respond without the initial
                            // one-second wait.
                            tipsTweenAlpha.delay = 0f;

                            // The tween is played with true, and its completion callback swaps the
                            // text and plays it with false again.
                            iTweenWrapper.Play(tipsTweenAlpha, true, () =>
                            {
                                tipsPg.MoveRandom(); //別のページへ変更
                                tipsTitleText.text = tipsPg.CurrentItem.title;
                                tipsBodyText.text = tipsPg.CurrentItem.body;
                                iTweenWrapper.Play(tipsTweenAlpha, false);
                            });
                          
                        }
                    })
                    .AddTo(this);
            });
        }

        private IDisposable tipsPagination;

        private void DisposeAll()
        {
            // Each field stays null until its animation has started once, so the checks avoid a
            // NullReferenceException.
            if (fairyMoveAnimation != null)
            {
                fairyMoveAnimation.Dispose();
            }
            if (dotAnimation != null)
            {
                dotAnimation.Dispose();
            }
            if (tipsPagination != null)
            {
                tipsPagination.Dispose();
            }
        }
    }

    /// <summary>
    /// Tips取得メソッド一覧
    /// </summary>
    class TipsPagination //画面依存なので、LoadingViewファイルへ
    {
        /// <summary>
        /// Only tips of this category are exposed through Items.
        /// </summary>
        TipsCategory tipsCategory;
        public TipsPagination(TipsInfo[] tipsInfos, TipsCategory tipsCategory, int startIndex = 0)
        {
            this.tipsCategory = tipsCategory;
            CurrentIndex = startIndex;

            this.tipsInfos = tipsInfos; //V2 ゲームデータから
        }

        /// <summary>
        /// 現在表示中の要素の番号
        /// </summary>
        public int CurrentIndex { get; private set; }

        /// <summary>
        /// 要素数
        /// </summary>
        public int Count { get { return this.Items.Count(); } }

        private TipsInfo[] tipsInfos;
        /// <summary>
        /// 要素
        /// </summary>
        public IEnumerable<TipsInfo> Items
        {
            get
            {
                // The query is lazy, so Count, CurrentItem and MoveRandom each filter the array
                // again on every access.
                return this.tipsInfos.Where(x => x.TipsCategory == this.tipsCategory);                
            }
        }

        /// <summary>
        /// 現在表示中の要素
        /// </summary>
        public TipsInfo CurrentItem
        {
            get
            {
                // An empty category yields null instead of calling ElementAt.
                if (Count == 0) { return null; }
                return this.Items.ElementAt(this.CurrentIndex);
            }
        }

        /// <summary>
        /// 現在のインデックスから1つ先へ
        /// </summary>
        public void MoveNext()
        {
            // The index wraps around; for example, with 3 tips, index 2 moves back to 0.
            if (CurrentIndex == Count - 1)
            {
                CurrentIndex = 0;
            }
            else
            {
                CurrentIndex += 1;
            }
        }

        /// <summary>
        /// 前回と異なる番号をランダムで設定
        /// </summary>
        public void MoveRandom()
        {
            // The candidates are every index except the current one. With 3 tips at index 1, that
            // leaves {0, 2}. With a single tip the list is empty and the same tip stays shown.
            var nums = this.Items.Select((x, i) => i).Where(x => x != CurrentIndex);
            if (1 <= nums.Count())
            {
                CurrentIndex = nums.Random();
            }
        }
    }
}
